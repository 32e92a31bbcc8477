/*
 * Restarts a meter from the program: the connected meter with the given address is asked, through
 * its system program invocation, to reboot, and the request is written to the activity log. A
 * meter that is not connected, or not known to the main window, is left alone.
 */
using System;
using System.Linq;
using System.Windows;
using PrireRia.Utils;
using WPF.PL.WPFMain.MainUtils;
using WPF.PL.WPFMain.Windows.Main;

namespace WPF.PL.WPFMain.Windows
{
    public static class Reboot
    {
        public static void DoReboot(string ipaddress)
        {
            try
            {
                FrmMain main = Application.Current.MainWindow as FrmMain;
                if (main == null || main.Meters == null)
                {
                    return;
                }
                SonicMeter meter = main.Meters.FirstOrDefault(m => m.IPAddress == ipaddress && m.IsConnectedToMeter);
                if (meter != null)
                {
                    Utils.WriteDebug("[" + meter.Name + "] Rebooting meter");
                    meter.Client.StartProgramInvocation("System_I01_PI_System", "reboot()");
                    DataBaseUtils.WriteToActivity(main.MCE, string.Empty, "Rebooted meter", meter.Name);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }
    }
}
