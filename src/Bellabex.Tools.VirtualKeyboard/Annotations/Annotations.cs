/*
 * Two bit-flag enums whose single-bit values combine with bitwise OR. Each Default member is a
 * preset combination of those bits.
 */
using System;

namespace Bellabex.Tools.VirtualKeyboard.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default equals 7 (bits 1, 2 and 4), so it leaves out
        /// InstantiatedNoFixedConstructorSignature (8).
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8,
    }

    /// <summary>
    /// Specify what is considered to be used implicitly.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        /// <summary>
        /// WithMembers equals 3, with both target bits set.
        /// </summary>
        WithMembers = Itself | Members
    }
}
