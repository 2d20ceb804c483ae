/*
 * Declares marker attributes with no members of their own: four say whether a member, a parameter
 * or the items it holds may be null, and one marks a method that raises PropertyChanged for the
 * property named by its argument. They add no behavior and only matter to tools that read them.
 */
using System;
namespace WelmeTo.Annotations
{
    [AttributeUsage (AttributeTargets.Method|AttributeTargets.Parameter|AttributeTargets.Property|AttributeTargets.Delegate|AttributeTargets.Field|AttributeTargets.Event)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }  
    [AttributeUsage (AttributeTargets.Method|AttributeTargets.Field|AttributeTargets.Property|AttributeTargets.Parameter|AttributeTargets.Delegate|AttributeTargets.Event)]
    public sealed class NotNullAttribute : Attribute
    {
    }
    /// <summary>
    /// Unlike the two attributes above, the item attributes cannot be placed on events.
    /// </summary>
    [AttributeUsage (AttributeTargets.Method|AttributeTargets.Parameter|AttributeTargets.Property|AttributeTargets.Delegate|AttributeTargets.Field)]
    public sealed class ItemNotNullAttribute : Attribute
    {
    }
    [AttributeUsage (AttributeTargets.Method|AttributeTargets.Parameter|AttributeTargets.Property|AttributeTargets.Delegate|AttributeTargets.Field)]
    public sealed class ItemCanBeNullAttribute : Attribute
    {
    }
    /// <summary>
    /// Marks the method that raises PropertyChanged for the property named by its argument.
    /// </summary>
    [AttributeUsage (AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
