namespace WelmeTo.Annotations
{
    /// <summary>
    /// Values are set explicitly, so reordering members keeps each number. Stored or compared
    /// integers rely on 0 to 3 staying fixed.
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>
        /// IS_TRUE is 0, the enum default, so an unset field of this type reads as IS_TRUE.
        /// </summary>
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }

    /// <summary>
    ///     Provides extra information about the expected behaviour of the
    ///     mutating collection methods. This includes reading and changing number
    ///     of elements in the collection.
    /// </summary>
    [System.Flags]
    public enum CollectionAccessType
    {
        /// <summary>
        ///     The method does not read or change the content of the collection
        ///     (e.g. <see cref="System.Collections.Generic.ICollection{T}.IsReadOnly" />).
        /// </summary>
        None = 0,

        /// <summary>
        ///     The method only reads content of the collection but does not
        ///     change it (e.g. <see cref="System.Collections.ICollection.Contains" />).
        /// </summary>
        Read = 1 << 0,

        /// <summary>
        ///     The method changes elements on the collection without changing
        ///     its total number of items (e.g. <see cref="System.Collections.Generic.IDictionary{TKey,TValue}.this" />).
        /// </summary>
        ModifyExistingContent = 1 << 1,

        /// <summary>
        ///     The method changes the total number of items in the collection
        ///     (e.g. <see cref="System.Collections.Generic.ICollection{T}.Clear" />).
        /// </summary>
        UpdatedContent = ModifyExistingContent | 1 << 2
    }

    /// <summary>
    ///     Specify how an entity should be used implicitly.
    /// </summary>
    [System.Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        ///     The entity marked with this flag is accessed implicitly.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>
        ///     The entity marked with this flag is accessed implicitly.
        /// </summary>
        Access = 1 << 0,

        /// <summary>
        ///     The entity marked with this flag is assigned implicitly.
        /// </summary>
        Assign = 1 << 1,

        /// <summary>
        ///     The entity marked with this flag is instantiated with a fixed constructor signature
        ///     (e.g. constructor without parameters, constructor with string parameter).
        ///     That means the entity can be instantiated implicitly, even with IoC container.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 1 << 2,

        /// <summary>
        ///     The entity marked with this flag is instantiated without using constructor.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 1 << 3
    }

    /// <summary>
    ///     Specify what is considered to be used implicitly.
    /// </summary>
    [System.Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        ///     Members of entity marked with this flag are used implicitly.
        /// </summary>
        Default = Itself,

        /// <summary>
        ///     The entity marked with this flag is used implicitly.
        /// </summary>
        Itself = 1 << 0,

        /// <summary>
        ///     Members of entity marked with this flag are used implicitly..
        /// </summary>
        Members = 1 << 1,

        /// <summary>
        ///     The entity marked with this flag and all its members are used implicitly.
        /// </summary>
        WithMembers = Itself | Members
    }
}
