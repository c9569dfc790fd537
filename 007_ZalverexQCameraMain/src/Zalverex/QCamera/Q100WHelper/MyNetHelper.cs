/*
 * Lists IPv4 directed broadcast addresses, each paired with its adapter's MAC, for adapters that
 * are up and are not loopback. Each unicast IPv4 address and its mask are split into four octets
 * and combined octet by octet. The results are the targets of the discovery broadcast in
 * Q100WHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Zalverex.QCamera.Q100WHelper
{
    public class MyNetHelper
    {
        /// <summary>
        /// 广播 local ip,mac
        /// </summary>
        public class NetInterfaceInfo
        {
            /// <summary>
            /// 广播网段
            /// </summary>
            public string BroadcastAdresss { get; set; }
            /// <summary>
            /// mac
            /// </summary>
            public string MacAddress { get; set; }
        }
        public static List<NetInterfaceInfo> GetAllBroadcastAddress()
        {
            List<NetInterfaceInfo> ipInfoList = new List<NetInterfaceInfo>();
            NetworkInterface[] infos = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in infos)
            {
                // Adapters that are down or are loopback contribute nothing, so the returned list
                // can be empty.
                if (adapter.OperationalStatus == OperationalStatus.Up
                    && adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    IPInterfaceProperties ipInterface = adapter.GetIPProperties();
                    // Formats each MAC byte as two uppercase hex digits joined by dashes, so bytes
                    // 0A and FF become "0A-FF". An adapter with no physical address yields an
                    // empty string.
                    string mac = string.Join("-", adapter.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
                    for (int i = 0; i < ipInterface.UnicastAddresses.Count; i++)
                    {
                        // Only IPv4 entries are used; IPv6 addresses on the same adapter are
                        // skipped.
                        if (ipInterface.UnicastAddresses[i].Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            string[] strs = ipInterface.UnicastAddresses[i].Address.ToString().Split(new char[] { '.' });
                            string[] smask = ipInterface.UnicastAddresses[i].IPv4Mask.ToString().Split(new char[] { '.' });

                            // Both strings must split into exactly four parts, so anything not in
                            // dotted-quad form is dropped.
                            if (strs.Length == smask.Length && strs.Length == 4)
                            {
                                string broadAddress = "";
                                //1.
                                if (Convert.ToByte(smask[0]) == 0)
                                {
                                    broadAddress += "255.";
                                }
                                else if (Convert.ToByte(strs[0]) == 0 && Convert.ToByte(smask[0]) == 255)
                                {
                                    broadAddress += "0.";
                                }
                                else
                                {
                                    // The ~ operator promotes the byte to int, so & 0xFF keeps
                                    // only the low 8 bits. For example, mask octet 240 inverts to
                                    // 15, and 37 | 15 = 47.
                                    broadAddress += (Convert.ToByte(strs[0]) | (~Convert.ToByte(smask[0]) & 0xFF)).ToString();
                                    broadAddress += ".";
                                }
                                //2.
                                if (Convert.ToByte(smask[1]) == 0)
                                {
                                    broadAddress += "255.";
                                }
                                else if (Convert.ToByte(strs[1]) == 0 && Convert.ToByte(smask[1]) == 255)
                                {
                                    broadAddress += "0.";
                                }
                                else
                                {
                                    broadAddress += (Convert.ToByte(strs[1]) | (~Convert.ToByte(smask[1]) & 0xFF)).ToString();
                                    broadAddress += ".";
                                }
                                //3.
                                if (Convert.ToByte(smask[2]) == 0)
                                {
                                    broadAddress += "255.";
                                }
                                else if (Convert.ToByte(strs[2]) == 0 && Convert.ToByte(smask[2]) == 255)
                                {
                                    broadAddress += "0.";
                                }
                                else
                                {
                                    broadAddress += (Convert.ToByte(strs[2]) | (~Convert.ToByte(smask[2]) & 0xFF)).ToString();
                                    broadAddress += ".";
                                }
                                //4.
                                if (Convert.ToByte(smask[3]) == 0)
                                {
                                    // The last octet gets no trailing dot.
                                    broadAddress += "255";
                                }
                                else if (Convert.ToByte(strs[3]) == 0 && Convert.ToByte(smask[3]) == 255)
                                {
                                    broadAddress += "0";
                                }
                                else
                                {
                                    broadAddress += (Convert.ToByte(strs[3]) | (~Convert.ToByte(smask[3]) & 0xFF)).ToString();
                                }

                                // One entry is added per IPv4 address, so an adapter with two IPv4
                                // addresses contributes two entries that share its MAC.
                                NetInterfaceInfo _info = new NetInterfaceInfo();
                                _info.BroadcastAdresss = broadAddress;
                                _info.MacAddress = mac;
                                ipInfoList.Add(_info);
                            }
                        }
                    }
                }
            }
            return ipInfoList.Distinct().ToList();
        }
    }
}
