/*
 * Progress of a tracked item, with explicit values 0, 1 and 2.
 */
namespace dorvino.code.game.user_data.data {
    public enum ProgressState {
        Uninitialized = 0,
        InProgress = 1,
        Finished = 2
    }
}
