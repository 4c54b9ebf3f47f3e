/*
 * Declares the callback that saves network settings, plus two flag enumerations describing kinds
 * and targets of implicit use.
 */
namespace FleetServerManager
{
    using System;


    /// <summary>
    /// Saves the network settings.
    /// </summary>
    /// <param name="fleetGuiNetwork">Holds the settings.</param>
    public delegate void NetworkSettingsSave(FleetGuiNetwork fleetGuiNetwork);
}
namespace FleetServerManager.Annotations
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Specify what is implicitly used.
    /// </summary>
    [Flags,
     SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue"),
     SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default combines Access, Assign and InstantiatedWithFixedConstructorSignature (1 | 2 | 4
        /// = 7) and leaves out InstantiatedNoFixedConstructorSignature (8).
        /// </summary>
        Default             = 7,
        Access              = 1,
        Assign              = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }

    /// <summary>
    /// Specify what is implicitly used.
    /// </summary>
    [Flags,
     SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue"),
     SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default appears before Itself yet still resolves to 1, because C# enum members may refer
        /// to members declared later.
        /// </summary>
        Default             = Itself,
        Itself              = 1,
        Members             = 2,
        /// <summary>
        /// WithMembers is 1 | 2 = 3, covering both the item and its members.
        /// </summary>
        WithMembers         = Itself | Members
    }
}
