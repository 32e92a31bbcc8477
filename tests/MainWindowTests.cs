/*
 * Tests local access rights and the gas composition CSV file. Rights are read from the user's
 * AccessRights text: a named right is granted, Admin also grants Configuration, and a null user or
 * an unrecognised value gets nothing. The gas file is saved and loaded back through GasList, whose
 * LoadSuccessful flag needs the closing TOTAL line, and a PPM entry is read into percent under its
 * component name.
 */
using System;
using System.IO;
using HealthCareDataModel;
using WPF.PL.WPFMain.Utilities;
using WPF.PL.WPFMain.Windows.Main.Security;
using Xunit;

namespace GasFlowMeters.Tests
{
    /// <summary>
    /// The main window's plain logic: the local users' access rights and the gas composition file.
    /// </summary>
    public class MainWindowTests
    {
        [Fact]
        public void StoredRightsGrantOnlyWhatTheyName()
        {
            User user = User.CreateUser("TECH", "x");
            user.AccessRights = "Configuration";
            Assert.True(AccessRights.DoesUserHaveAccess(user, AccessRights.EAccessRights.Configuration));
            Assert.False(AccessRights.DoesUserHaveAccess(user, AccessRights.EAccessRights.Admin));

            // Admin is not a bare name match, because it also passes the Configuration check.
            user.AccessRights = "Admin";
            Assert.True(AccessRights.DoesUserHaveAccess(user, AccessRights.EAccessRights.Configuration));

            // A null user is refused rather than causing a throw.
            Assert.False(AccessRights.DoesUserHaveAccess(null, AccessRights.EAccessRights.Configuration));
        }

        [Fact]
        public void AnEncodedRightsValueGrantsNothing()
        {
            User user = User.CreateUser("ADMIN", "x");
            // A value that is not a plain right name is refused for Admin and Configuration alike,
            // even for the user named ADMIN.
            user.AccessRights = "ijVvFnODkE1t2zhWBywSggxCEpY77mmVFSKg+vdiYUM=";
            Assert.False(AccessRights.DoesUserHaveAccess(user, AccessRights.EAccessRights.Admin));
            Assert.False(AccessRights.DoesUserHaveAccess(user, AccessRights.EAccessRights.Configuration));
        }

        [Fact]
        public void GasCompositionFileReadsBackWhatWasSaved()
        {
            string file = Path.Combine(Path.GetTempPath(), "gascomp" + Guid.NewGuid().ToString("N") + ".csv");
            try
            {
                GasList saved = new GasList();
                // Index 1 is skipped, so the read-back shows that entries keep their saved names
                // and are not renumbered by position.
                saved.Add(new Gas { Name = "MolPercent_0", MolPct = 90.5 });
                saved.Add(new Gas { Name = "MolPercent_2", MolPct = 9.5 });
                saved.Save(file);

                GasList loaded = new GasList();
                loaded.Load(file);
                Assert.True(loaded.LoadSuccessful);
                Assert.Equal(2, loaded.Length);
                Assert.Equal("MolPercent_0", loaded[0].Name);
                Assert.Equal(90.5, loaded[0].MolPct);
                Assert.Equal("MolPercent_2", loaded[1].Name);
                Assert.Equal(9.5, loaded[1].MolPct);

                // A later file cut off before its TOTAL line is not reported as loaded.
                File.WriteAllLines(file, new[] { "Gas Comp", ",MolPct", "MolPercent_0,90.5" });
                // The same GasList is reused, so this later load must clear the flag left set by
                // the first load.
                loaded.Load(file);
                Assert.False(loaded.LoadSuccessful);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void GasCompositionInPpmIsReadAsPercent()
        {
            string file = Path.Combine(Path.GetTempPath(), "gascomp" + Guid.NewGuid().ToString("N") + ".csv");
            try
            {
                // 50 ppm is 50 / 10000 = 0.005 percent, stored under MolPercent_6 for H2S; ten
                // decimals allow for floating-point rounding.
                File.WriteAllLines(file, new[] { "Gas Comp", ",MolPct", "H2S, 50 PPM", "TOTAL,0.005" });
                GasList loaded = new GasList();
                loaded.Load(file);
                Assert.True(loaded.LoadSuccessful);
                Assert.Equal("MolPercent_6", loaded[0].Name);
                Assert.Equal(0.005, loaded[0].MolPct, 10);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
