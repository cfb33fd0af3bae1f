/*
 * Holds the identifiers of a Bluetooth device and maps a dash-separated hex byte string to a
 * command dictionary with "func" and "param" keys. getValueFromBytes first checks the two accepted
 * prefixes, then one exact string, and otherwise returns a "void" command.
 */
using System;
using System.Collections.Generic;

namespace telteBex
{
    /*
     * Logica associata al device Bt
     */
    public class BtDeviceObj
    {
        public static bool clearDefault = false;

        public string deviceGuid = "828f0aac-ac04-0870-1be7-63857977d0c6";

        public string deviceName = "VanesiaBLE";
        public string deviceAudioName = "Vanesia BT";
        /*
         * [service] => EC00
         * [charateristic] => EC0F
         */
        public string serviceMain = "EC00";
        public string charateristicMain = "EC0F";



        /// <summary>
        /// Builds a new list on every call, so callers can change it freely; its single entry
        /// equals the default deviceName.
        /// </summary>
        public static List<string> getDeviceSearchName() {
            var ret = new List<string>();
            ret.Add("VanesiaBLE");           
            return ret;
        }

        public static Dictionary<string, object> getProperties()
        {
            var ret = new Dictionary<string, object>();
            return ret;
        }

        // ritorna i valori in base alla combinazione dei byte
        public static Dictionary<string, string> getValueFromBytes(string bytes)
        {
            var stack = bytes.Split('-');
            // Only a string of exactly four dash-separated parts supplies a last byte; any other
            // count falls back to "00", which matches no switch case. A null argument throws at
            // Split.
            var lastByte = stack.Length == 4 ? stack[3] : "00";

            if (bytes.StartsWith("4B-45-59") || bytes.StartsWith("04-09-06"))
            {
                switch (lastByte)
                {
                    case "2F":
                        return new Dictionary<string, string>() { { "func", "power" }, { "param", "1" } };
                    case "4F":
                        return new Dictionary<string, string>() { { "func", "mem" }, { "param", "1" } };
                    case "81":
                        return new Dictionary<string, string>() { { "func", "prev" }, { "param", "1" } };
                    case "80":
                        return new Dictionary<string, string>() { { "func", "next" }, { "param", "1" } };
                }

                // Last bytes outside the switch are read as a number; 31 to 39 becomes a
                // zero-based index, so a value of 33 gives param "2".
                var tmpLastBytes = Utils.getInt(lastByte);
                if (tmpLastBytes >= 31 && tmpLastBytes <= 39)
                {
                    tmpLastBytes = tmpLastBytes - 31;
                    return new Dictionary<string, string>() { { "func", "city" }, { "param", tmpLastBytes + "" } };
                }
            }

            // Reached only when the prefix branch returned nothing; it maps to the same "mem"
            // command as last byte 4F.
            if (bytes == "04-09-06-00")
            {
                return new Dictionary<string, string>() { { "func", "mem" }, { "param", "1" } };
            }

            return new Dictionary<string, string>() { { "func", "void" }, { "param", "0" } };
        }
    }
}
