/*
 * Prompt styles: default, button, hidden, or tutorial.
 */
namespace dorvino.code.game.ui {
    public enum PromptType {
        PromptTypeDefault,
        PromptTypeButton,
        PromptTypeHidden,
        PromptTypeTutorial
    }
}
