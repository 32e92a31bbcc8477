using HealthCareDataModel;
using WPF.PL.WPFMain.Windows.Main.Security;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>
    /// The main window's plain logic: the meter password hash and the local users' access rights.
    /// </summary>
    public class MainWindowTests
    {
        [Theory]
        [InlineData("ab", "test", "abgOeLfPimXQo")]
        [InlineData("pd", "password", "pdIh9NCNslkq6")]
        public void MeterPasswordHashIsTheUnixCryptOfTheNewPassword(string salt, string password, string expected)
        {
            Assert.Equal(expected, UnixCrypt.Crypt(salt, password));
        }

        [Fact]
        public void MeterPasswordHashUsesOnlyTheFirstEightCharacters()
        {
            Assert.Equal(UnixCrypt.Crypt("xy", "abcdefgh"), UnixCrypt.Crypt("xy", "abcdefghIJK"));
            Assert.NotEqual(UnixCrypt.Crypt("xy", "abcdefgh"), UnixCrypt.Crypt("xz", "abcdefgh"));
        }

        [Fact]
        public void StoredRightsGrantOnlyWhatTheyName()
        {
            User user = User.CreateUser("TECH", "x");
            user.AccessRights = "Configuration";
            Assert.True(AccessRights.DoesUserHaveAccess(user, AccessRights.EAccessRights.Configuration));
            Assert.False(AccessRights.DoesUserHaveAccess(user, AccessRights.EAccessRights.Admin));

            user.AccessRights = "Admin";
            Assert.True(AccessRights.DoesUserHaveAccess(user, AccessRights.EAccessRights.Configuration));

            Assert.False(AccessRights.DoesUserHaveAccess(null, AccessRights.EAccessRights.Configuration));
        }

        [Fact]
        public void AnEncodedRightsValueGrantsNothing()
        {
            User user = User.CreateUser("ADMIN", "x");
            user.AccessRights = "ijVvFnODkE1t2zhWBywSggxCEpY77mmVFSKg+vdiYUM=";
            Assert.False(AccessRights.DoesUserHaveAccess(user, AccessRights.EAccessRights.Admin));
            Assert.False(AccessRights.DoesUserHaveAccess(user, AccessRights.EAccessRights.Configuration));
        }
    }
}
