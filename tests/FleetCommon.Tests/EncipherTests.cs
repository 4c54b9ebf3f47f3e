/*
 * Tests Encipher's licence-key store through its static members. Each test points LicenseFolder at
 * a fresh temporary directory and writes one plain-text file that is not a licence. Tests then put
 * that file into the folder, decrypt it, or ask whether everything has expired. xUnit makes a new
 * instance for each test, so each test gets its own root, and Dispose removes the whole tree
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace FleetCommon.Tests
{
    /// <summary>
    /// The licence folder is one the test chooses; no licence key is made.
    /// </summary>
    public sealed class EncipherTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "encipher-" + Guid.NewGuid());

        private readonly string file;

        public EncipherTests()
        {
            Directory.CreateDirectory(root);
            // LicenseFolder is static, so every Encipher call in the test resolves against this
            // per-test path. The constructor does not create the folder, which is why the third
            // test can put a file at this path.
            Encipher.LicenseFolder = Path.Combine(root, "Licenses");
            file = Path.Combine(root, "customer.lic");
            // The tests below expect this content to be treated as an invalid licence, never as a
            // valid key.
            File.WriteAllText(file, "not a licence");
        }

        [Fact]
        public void AddedFileIsRefusedAsInvalid()
        {
            var ex = Assert.Throws<Encipher.EncipherException>(() => Encipher.decryptFileToXML(file));

            // Only the kind of failure is pinned, and only by exclusion. Any code passes except
            // the two that belong to putting a key into the folder.
            Assert.NotEqual(Encipher.EnciferReturnCode.DATA_CAN_NOT_PUT, ex.ERC);
            Assert.NotEqual(Encipher.EnciferReturnCode.KEY_ALREADY_INSTALLED, ex.ERC);
        }

        [Fact]
        public void PuttingAFileTwiceSaysItIsInstalled()
        {
            Encipher.putKeyToLicenseFolder(file);

            // The first put leaves a copy in the folder, as the last test shows. Putting the same
            // file again is then refused with KEY_ALREADY_INSTALLED rather than overwriting the
            // copy.
            var ex = Assert.Throws<Encipher.EncipherException>(() => Encipher.putKeyToLicenseFolder(file));
            Assert.Equal(Encipher.EnciferReturnCode.KEY_ALREADY_INSTALLED, ex.ERC);
        }

        [Fact]
        public void FolderThatCantBeMadeSaysDataCanNotPut()
        {
            // A file sitting at the folder's path makes the folder impossible to create. Put
            // reports this as an EncipherException with DATA_CAN_NOT_PUT.
            File.WriteAllText(Encipher.LicenseFolder, "a file where the folder should be");

            var ex = Assert.Throws<Encipher.EncipherException>(() => Encipher.putKeyToLicenseFolder(file));
            Assert.Equal(Encipher.EnciferReturnCode.DATA_CAN_NOT_PUT, ex.ERC);
        }

        [Fact]
        public void KeysInTheFolderAreInvalidAndEverythingIsExpired()
        {
            // With no folder and no keys yet, isEverythingExpired is already true. After the put,
            // the only key is INVALID, so it stays true.
            Assert.True(Encipher.isEverythingExpired());

            Encipher.putKeyToLicenseFolder(file);

            Assert.True(Encipher.isEverythingExpired());
            var key = Encipher.LicenseKeys.Single();
            // The key records the path of its copy inside LicenseFolder, not the path of the file
            // that was put.
            Assert.Equal(Path.Combine(Encipher.LicenseFolder, "customer.lic"), key.file);
            Assert.Equal(Encipher.LicenseState.INVALID, key.license_state);
        }

        public void Dispose()
        {
            // The recursive delete also removes the licence folder, because it lies under root.
            Directory.Delete(root, true);
        }
    }
}
