using System;

namespace Norbezo.VirtualKeyboard.Annotations
{
    /// <summary>
    /// Specify what is considered to be used implicitly.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Only entity marked with attribute considered used
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>
        /// Indicates implicit assignment or call
        /// </summary>
        Access = 1,

        /// <summary>
        /// Indicates implicit instantiation
        /// </summary>
        Assign = 2,

        /// <summary>
        /// Indicates implicit instantiation with fixed constructor signature
        /// (ie, members initialized only with parameterless constructor)
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        /// Indicates implicit instantiation with any constructor
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }

    /// <summary>
    /// Specify what is considered to be used implicitly.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Only entity marked with attribute considered used
        /// </summary>
        Default = Itself,

        /// <summary>
        /// Indicates that the marked entity is used implicitly
        /// (for example, assigned from XAML)
        /// </summary>
        Itself = 1,

        /// <summary>
        /// Indicated that the marked type is used implicitly
        /// as well as all its members
        /// </summary>
        Members = 2,

        /// <summary>
        /// Indicates that the members of the marked type are used implicitly
        /// </summary>
        WithMembers = Members | Itself,
    }
}
