/*
 * Example: finds TR-064 routers, or reads a router's state through one of the web readers, and
 * prints what the library found. Run with no arguments for its usage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using App.Discovery;
using Fendavel.RtrAgent;

static class Program
{
    const string Usage =
        "usage: mono Fendavel.RtrAgent.Example.exe [--trace] find GATEWAY_IP [ADAPTER_IP]\n" +
        "       mono Fendavel.RtrAgent.Example.exe [--trace] cw501|cw502ta|cw700|cw701|cw900|ocstat ROUTER_ADDRESS";

    static int Main(string[] args)
    {
        var rest = new List<string>(args);
        if (rest.Remove("--trace"))
        {
            Trace.Listeners.Add(new ConsoleTraceListener());
            Ouput.TraceOn = true;
        }
        if (rest.Count >= 2 && rest.Count <= 3 && rest[0] == "find")
            return Find(rest[1], rest.Count == 3 ? rest[2] : null);

        CSpeedPortDial dial = null;
        if (rest.Count == 2)
        {
            var host = new WebUIHost(new ManualResetEvent(false));
            switch (rest[0])
            {
                case "cw501": dial = new CW501Dial(host); break;
                case "cw502ta": dial = new CW502TADial(host); break;
                case "cw700": dial = new CW700Dial(host); break;
                case "cw701": dial = new CW701Dial(host); break;
                case "cw900": dial = new CW900Dial(host); break;
                case "ocstat": dial = new COCtrlStatPageDial(host); break;
            }
        }
        if (dial == null)
        {
            Console.Error.WriteLine(Usage);
            return 1;
        }
        Console.WriteLine("InitialCheck: " + dial.InitialCheck(rest[1]));
        Console.WriteLine("OnlineCheck: " + dial.OnlineCheck(rest[1]));
        Console.WriteLine("provider flag: " + dial.m_bIsTOnlineProvider);
        Console.WriteLine("firmware: " + dial.m_strFirmware);
        Console.WriteLine("WAN flag: " + dial.m_bIsWANConnected);
        Console.WriteLine("internet state: " + dial.m_eInetStatus);
        Console.WriteLine("WAN address: " + dial.m_strWANIpAddr);
        Console.WriteLine("bit rates: down " + dial.m_lDownstreamBitRate + ", up " + dial.m_lUpstreamBitRate);
        return 0;
    }

    static int Find(string gatewayIP, string adapterIP)
    {
        using (var discover = new SSDPDiscover())
        {
            bool found = adapterIP == null
                ? discover.FindSSDP(gatewayIP, 3000, Ouput.TraceOn)
                : discover.FindSSDPEx(gatewayIP, adapterIP, 3000, Ouput.TraceOn);
            if (!found)
            {
                Console.WriteLine("no router found");
                return 2;
            }
            foreach (RouterInfo info in discover.GetSSDPDataCntList())
            {
                Console.WriteLine("router at " + info.IPwPort);
                Console.WriteLine("  location: " + info.Location);
                foreach (string service in info.ServiceList.Split('\n'))
                    Console.WriteLine("  service: " + service);
            }
        }
        return 0;
    }
}
