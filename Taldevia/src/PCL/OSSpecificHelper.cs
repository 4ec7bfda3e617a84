namespace Taldevia.PCL
{
    using Common;
    using Core.Logging;

    class OSSpecificHelper
    {
        static readonly LogHelper Log = new LogHelper(typeof(OSSpecificHelper).FullName);

        internal static string MapPCCategory(string category)
        {
            using (Log.DebugMethod(category ?? string.Empty, nameof(MapPCCategory)))
            {
                // A platform that reports no category gets "unknown", like the other values it
                // cannot read.
                if (category == null) return @"unknown";

                // Map input value of "Desktop (Socket supports 4th and 5th desktop processors only)" to "desktop" per MapPCCategory tests
                if (category.Contains(@"Desktop", System.StringComparison.CurrentCultureIgnoreCase)) return @"desktop";

                // Map input values of "MacPro3,1", "MacPro4,1", "MacPro5,1", "MacPro6,1", "MacPro7,1" to "desktop" (ibid)
                if (category.StartsWith(@"MacPro", System.StringComparison.CurrentCultureIgnoreCase)) return @"desktop";

                // Map input values of "iMac16,2", "iMac18,1", "iMac18,2", "iMac18,3", "iMac19,1", "iMac19,2" to "desktop" (ibid)
                if (category.StartsWith(@"iMac", System.StringComparison.CurrentCultureIgnoreCase)) return @"desktop";

                // Map input values of "MacMini6,1", "MacMini6,2", "MacMini7,1", "MacMini8,1" to "desktop" (ibid)
                if (category.StartsWith(@"MacMini", System.StringComparison.CurrentCultureIgnoreCase)) return @"desktop";

                // Map input value of "MacServer1,1" to "desktop" (ibid)
                if (category.StartsWith(@"MacServer", System.StringComparison.CurrentCultureIgnoreCase)) return @"desktop";

                // Map input values of "PowerMac..." to "desktop" (ibid)
                if (category.StartsWith(@"PowerMac", System.StringComparison.CurrentCultureIgnoreCase)) return @"desktop";

                // Map input value of "Phone" to "phone" per MapPCCategory tests
                if (category.Contains(@"Phone", System.StringComparison.CurrentCultureIgnoreCase)) return @"phone";

                // Map input value of "Mobile" (eg "Mobile Socket G3") to "phone" (ibid)
                if (category.Contains(@"Mobile", System.StringComparison.CurrentCultureIgnoreCase)) return @"phone";

                // Map input values of "iPhone7,1", "iPhone7,2", "iPhone9,1", "iPhone9,2" to "phone" (ibid)
                if (category.StartsWith(@"iPhone", System.StringComparison.CurrentCultureIgnoreCase)) return @"phone";

                // Map input value of "Tablet PC" to "tablet" per MapPCCategory tests
                if (category.Contains(@"Tablet", System.StringComparison.CurrentCultureIgnoreCase)) return @"tablet";

                // Map input values of "iPad6,3", "iPad6,4", "iPad6,7", "iPad6,8" to "tablet" (ibid)
                if (category.StartsWith(@"iPad", System.StringComparison.CurrentCultureIgnoreCase)) return @"tablet";

                // Map input value of "Stick PC" to "tv" per MapPCCategory tests
                if (category.Contains(@"Stick PC", System.StringComparison.CurrentCultureIgnoreCase)) return @"tv";

                // Map input values of "AppleTV6,2" to "tv" (ibid)
                if (category.StartsWith(@"AppleTV", System.StringComparison.CurrentCultureIgnoreCase)) return @"tv";

                // Map input values of "Watch3,1", "Watch3,2", "Watch4,1", "Watch4,2", "Watch4,3", "Watch4,4" to "watch" per MapPCCategory tests
                if (category.StartsWith(@"Watch", System.StringComparison.CurrentCultureIgnoreCase)) return @"watch";

                // Map input value of "Notebook" to "laptop" per MapPCCategory tests
                if (category.Contains(@"Notebook", System.StringComparison.CurrentCultureIgnoreCase)) return @"laptop";

                // Map input value of "Convertible" to "laptop" (ibid)
                if (category.Contains(@"Convertible", System.StringComparison.CurrentCultureIgnoreCase)) return @"laptop";

                // Map input value of "Detachable" to "laptop" (ibid)
                if (category.Contains(@"Detachable", System.StringComparison.CurrentCultureIgnoreCase)) return @"laptop";

                // Map input value of "All-in-One" to "laptop" (ibid)
                if (category.Contains(@"All-in-One", System.StringComparison.CurrentCultureIgnoreCase)) return @"laptop";

                // Map input values of "MacBook8, 1", "MacBook9, 1", "MacBook10, 1", "MacBookAir6, 1", "MacBookAir6, 2", "MacBookPro11, 1", "MacBookPro11, 2", "MacBookPro13, 2", "MacBookPro13, 3", "MacBookPro14, 3", "MacBookPro15, 2", "MacBookPro15, 3" "MacBookPro15, 4" to "laptop" (ibid)
                if (category.StartsWith(@"MacBook", System.StringComparison.CurrentCultureIgnoreCase)) return @"laptop";

                // Map input values of "PowerBook..." to "laptop" (ibid)
                if (category.StartsWith(@"PowerBook", System.StringComparison.CurrentCultureIgnoreCase)) return @"laptop";

                // Map input value of "Surface Hub" to "team" per MapPCCategory tests
                if (category.Contains(@"Surface Hub", System.StringComparison.CurrentCultureIgnoreCase)) return @"team";

                // Map input value of "Head-mounted display" to "game" per MapPCCategory tests
                if (category.Contains(@"Head-mounted display", System.StringComparison.CurrentCultureIgnoreCase)) return @"game";

                // Map input value of "Gaming" to "game" per MapPCCategory tests
                if (category.Contains(@"Gaming", System.StringComparison.CurrentCultureIgnoreCase)) return @"game";

                // Map input value of "Medical" to "iot" (ibid)
                if (category.Contains(@"Medical", System.StringComparison.CurrentCultureIgnoreCase)) return @"iot";

                // Map input value of "Maker board" to "iot" (ibid)
                if (category.Contains(@"Maker board", System.StringComparison.CurrentCultureIgnoreCase)) return @"iot";

                // Map input value of "Networking" to "iot" (ibid)
                if (category.Contains(@"Networking", System.StringComparison.CurrentCultureIgnoreCase)) return @"iot";

                // Map input value of "Point of Service" to "iot" (ibid)
                if (category.Contains(@"Point of Service", System.StringComparison.CurrentCultureIgnoreCase)) return @"iot";

                // Map input value of "Home automation" to "iot" per MapPCCategory tests
                if (category.Contains(@"Home automation", System.StringComparison.CurrentCultureIgnoreCase)) return @"iot";

                // Map input value of "Industrial automation" to "iot" per MapPCCategory tests
                if (category.Contains(@"Industrial automation", System.StringComparison.CurrentCultureIgnoreCase)) return @"iot";

                // Map input value of "Toy" to "iot" per MapPCCategory tests
                if (category.Contains(@"Toy", System.StringComparison.CurrentCultureIgnoreCase)) return @"iot";

                // Map input value of "Laptop" to "other_laptop" per MapPCCategory tests
                return @"other_" + category.ToLower();
            }
        }
    }
}
