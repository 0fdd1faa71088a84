/*
 * Internal annotation enums; three of them are flag sets whose larger values combine single bits.
 */
using System;

namespace JetBrains.Annotations
{
    internal enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3,
    }

    [Flags]
    internal enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        /// <summary>
        /// Six is ModifyExistingContent (2) plus the bit worth four.
        /// </summary>
        UpdatedContent = 6,
    }

    [Flags]
    internal enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Seven combines Access, Assign and InstantiatedWithFixedConstructorSignature (1 | 2 | 4).
        /// </summary>
        Default = 7,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8,
    }

    [Flags]
    internal enum ImplicitUseTargetFlags
    {
        Default = 1,
        Itself = 1,
        Members = 2,
        /// <summary>
        /// Three combines Itself and Members; Default shares Itself's value of one.
        /// </summary>
        WithMembers = 3,
    }
}
