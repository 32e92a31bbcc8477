/*
 * The meter's answer to the GetNetInfo() program invocation that InitIpAddress starts. The report
 * text holds "name=value" pairs separated by ';', ',' or line breaks: the IP address, net mask,
 * default gateway, DHCP, SNTP server, SNTP time zone and SNTP poll interval. Addresses may come as
 * eight hex digits (the form SetIPAddress takes) or dotted. Other reports are left alone.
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
                bool found = false;
                string message = report.Message ?? string.Empty;
                foreach (string pair in message.Split(new[] { ';', ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    if (eq < 1)
                    {
                        continue;
                    }
                    string key = pair.Substring(0, eq).Trim().ToUpper();
                    string value = pair.Substring(eq + 1).Trim();
                    found = true;
                    if (key.Contains("MASK"))
                        NetMask = NetAddress(value);
                    else if (key.Contains("GATEWAY"))
                        DefaultGateway = NetAddress(value);
                    else if (key.Contains("DHCP"))
                        DHCP = value;
                    else if (key.Contains("ZONE"))
                        SNTPTimeZone = value;
                    else if (key.Contains("POLL"))
                        SNTPPollInterval = value;
                    else if (key.Contains("SNTP"))
                        SNTPServer = NetAddress(value);
                    else if (key.Contains("IP"))
                        MeterIPAddress = NetAddress(value);
                    else
                        found = false;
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

        private static string NetAddress(string value)
        {
            if (value.Length == 8 && !value.Contains("."))
            {
                return PrireRia.Utils.Utils.HexIpToIpString(value);
            }
            return value;
        }
    }
}
