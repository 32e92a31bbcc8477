/*
 * The meter's answer to the GetNetInfo() program invocation that InitIpAddress starts: an information
 * report whose text holds "name=value" pairs separated by ';' (IP, NetMask, Gateway, DHCP, SNTPServer,
 * SNTPTimeZone, SNTPPollInterval), the addresses as eight hex digits (the form SetIPAddress takes);
 * and its answer to the resetBattery() that ResetBatter_Click starts. Other reports are left alone.
 */
using System;
using Midafen.CommManager.Protocols.Mms.MMSBase.ProgramInvocations;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public partial class TabMeterConfig
    {
        /// <summary>
        /// Fills MeterIPAddress, NetMask, DefaultGateway, DHCP and the SNTP settings from a GetNetInfo
        /// report and shows the address in the IP address box.
        /// </summary>
        public void Client_InformationReportReceived(object sender, object informationReport)
        {
            MmsInformationReport report = informationReport as MmsInformationReport;
            if (report == null)
            {
                return;
            }
            try
            {
                // The meter's answer to resetBattery() (ResetBatter_Click sets the flag).
                if (resetbuttonclicked)
                {
                    resetbuttonclicked = false;
                    Dispatcher.BeginInvoke(new Action(ShowResetBatteryMessage));
                }
                bool found = false;
                foreach (string pair in report.Message.Split(';'))
                {
                    string[] nameValue = pair.Split('=');
                    if (nameValue.Length != 2)
                    {
                        continue;
                    }
                    switch (nameValue[0])
                    {
                        case "IP": MeterIPAddress = PrireRia.Utils.Utils.HexIpToIpString(nameValue[1]); break;
                        case "NetMask": NetMask = PrireRia.Utils.Utils.HexIpToIpString(nameValue[1]); break;
                        case "Gateway": DefaultGateway = PrireRia.Utils.Utils.HexIpToIpString(nameValue[1]); break;
                        case "DHCP": DHCP = nameValue[1]; break;
                        case "SNTPServer": SNTPServer = PrireRia.Utils.Utils.HexIpToIpString(nameValue[1]); break;
                        case "SNTPTimeZone": SNTPTimeZone = nameValue[1]; break;
                        case "SNTPPollInterval": SNTPPollInterval = nameValue[1]; break;
                        default: continue;
                    }
                    found = true;
                }
                if (found)
                {
                    Dispatcher.BeginInvoke(new Action(UpdateIpAddressText));
                }
            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex, "");
            }
        }
    }
}
