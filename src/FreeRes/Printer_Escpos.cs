/*
 * Builds a list of printer port names: fixed entries first, then USB printer entries read from the
 * usbprint Enum registry key, then the machine's serial port names. Each call replaces the shared
 * static LocalPorts list and returns it.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace DORVOLIO.FreeRes
{
    public class Printer_Escpos
    {
        public static List<string> LocalPorts = new List<string>();

        public static List<string> ListAllPorts()
        {
            // A fresh list is assigned on every call, so a reference taken before this call keeps
            // the old contents.
            LocalPorts = new List<string>();
            LocalPorts.Add("LPT1");
            LocalPorts.Add("LPT2");
            LocalPorts.Add("USB");
            LocalPorts.Add("Pi");
            LocalPorts.Add(@"\\网络打印机");

            var cnt = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\usbprint\Enum", "Count", "0")?.ToString();
            if (cnt.IsNum() && ToInt(cnt) > 0)
                for (int i = 0; i <= Convert.ToInt32(cnt) - 1; i++)
                {
                    // An index with no value yields the default "0", and null becomes "", so there
                    // is one entry per index; a Count of 2 reads indexes "0" and "1".
                    var port = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\usbprint\Enum", i.ToString(), "0")?.ToString();
                    LocalPorts.Add(port ?? "");
                }
            LocalPorts.AddRange(SerialPort.GetPortNames());
            return LocalPorts;
        }

        private static int ToInt(object obj)
        {
            try
            {
                return obj.IsNum() ? Convert.ToInt32(obj) : 0;
            }
            catch (Exception)
            {
                // Reached when Convert.ToInt32 throws, as with "2.5"; the double 2.5 is cast,
                // which truncates it to 2.
                return obj.IsNum() ? (int)Convert.ToDouble(obj) : 0;
            }
        }
    }
}
