/*
 * Declares attributes that carry editor metadata for classes, fields and other members: plain
 * markers, values such as a name with a priority, a category, a description, an icon or a hex
 * color, and a family of inspector drawer attributes. Each drawer attribute derives from
 * DrawerAttribute and reports an integer priority. ShowIf, RequiredField, Callback and MinValue
 * return 0 to 3 in that order. DelayedField and LayerField keep the base value of int.MaxValue.
 */
using System;

namespace ParadoxNotion.Design{
    [AttributeUsage((AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Delegate))]
    public class SpoofAOTAttribute: Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class DoNotListAttribute: Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ProtectedSingletonAttribute: Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExposeAsDefinitionAttribute: Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class ExposeFieldAttribute: Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class NameAttribute: Attribute
    {
        public readonly string name;
        public readonly int priority;
        /// <summary>
        /// The priority defaults to 0 when only a name is given.
        /// </summary>
        public NameAttribute(string name, int priority = 0) {
            this.name = name;
            this.priority = priority;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class CategoryAttribute: Attribute
    {
        public readonly string category;
        public CategoryAttribute(string category) {
            this.category = category;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DescriptionAttribute: Attribute
    {
        public readonly string description;
        public DescriptionAttribute(string description) {
            this.description = description;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class IconAttribute: Attribute
    {
        public readonly string iconName;
        public readonly bool fixedColor;
        public readonly string runtimeIconTypeCallback;
        /// <summary>
        /// Every argument is optional, so a bare [Icon] stores two empty strings and false.
        /// </summary>
        public IconAttribute(string iconName = "", bool fixedColor = false, string runtimeIconTypeCallback = "") {
            this.iconName = iconName;
            this.fixedColor = fixedColor;
            this.runtimeIconTypeCallback = runtimeIconTypeCallback;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ColorAttribute: Attribute
    {
        public readonly string hexColor;
        public ColorAttribute(string hexColor) {
            this.hexColor = hexColor;
        }
    }

    ///----------------------------------------------------------------------------------------------
    ///ATTRIBUTES USED FOR INSPECTOR DRAWERS
    ///----------------------------------------------------------------------------------------------

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class DrawerAttribute: Attribute {
        /// <summary>
        /// The base value int.MaxValue applies to any subclass that does not override it, as with
        /// DelayedField and LayerField.
        /// </summary>
        public virtual int priority { get { return int.MaxValue; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ShowIfAttribute: DrawerAttribute
    {
        public readonly string fieldName;
        public readonly int checkValue;
        /// <summary>
        /// The named field's value is compared against an int, so the target field must be
        /// something readable as an integer, such as an enum or int.
        /// </summary>
        public ShowIfAttribute(string fieldName, int checkValue) {
            this.fieldName = fieldName;
            this.checkValue = checkValue;
        }

        public override int priority { get { return 0; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RequiredFieldAttribute: DrawerAttribute
    {
        public override int priority { get { return 1; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class CallbackAttribute: DrawerAttribute
    {
        public readonly string methodName;
        public CallbackAttribute(string methodName) {
            this.methodName = methodName;
        }

        public override int priority { get { return 2; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinValueAttribute: DrawerAttribute
    {
        public readonly float min;
        public MinValueAttribute(float min) {
            this.min = min;
        }

        /// <summary>
        /// The int overload widens the value into the same float field, so [MinValue(3)] and
        /// [MinValue(3f)] both store 3.0.
        /// </summary>
        public MinValueAttribute(int min) {
            this.min = min;
        }

        public override int priority { get { return 3; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class DelayedFieldAttribute: DrawerAttribute
    { }

    [AttributeUsage(AttributeTargets.Field)]
    public class LayerFieldAttribute: DrawerAttribute
    { }
}
