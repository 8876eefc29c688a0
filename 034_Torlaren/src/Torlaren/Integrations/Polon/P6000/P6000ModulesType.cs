namespace Torlaren.Integrations.Polon.P6000
{
    /// <summary>
    /// Typy modułówPolon 6000 (zbiór typów)
    /// </summary>
    public static class P6000ModulesType
    {
        /// <summary>
        /// Codes are decimal strings, not numbers, and do not follow declaration order, so compare
        /// them with string equality.
        /// </summary>
        public const string DIO_4046 = "1";     //: moduły linii dozorowej, adresowalnej - kanał dozorowy
        public const string DOR_4046 = "2";     //: dwukanałowy optyczno-termiczny
        public const string TUN_4046 = "3";     //: dwukanałowy dozorowy wielokryterialny
        public const string DOT_4046 = "4";     //: dwukanałowy optyczny 
        public const string ADC_4001 = "5";     //: czteroelementowy dozorowy
        public const string DUR_4046 = "6";     //: dozorowy optyczno-termiczny
        public const string DPR_4046 = "7";     //: dozorowy optyczny
        public const string DUT_6046 = "8";     //: dozorowy termiczny
        public const string DOP_6001 = "9";     //: moduły linii dozorowej, adresowalnej - kanał procesowy
        /// <summary>
        /// Codes 10 to 16 and 21 are skipped in this run, while 16 appears later for ACR_4001.
        /// </summary>
        public const string DUO_6046 = "17";    //: jednomodułowy optyczny 
        public const string DUO_6046AD = "18";     //: jednomodułowy optyczny wielopunktowy 
        public const string TUN_6046 = "19";    //: jednomodułowy wielokryterialny
        public const string DTC_6046 = "20";    //: jednomodułowy czujek DTC
        public const string DUR_4047 = "22";    //: jednomodułowy optyczno-termiczny
        public const string DUO_6646 = "23";    //: jednomodułowy optyczny PyroScan Led 
        public const string DUT_6046AD = "24";     //: jednomodułowy termiczny
        public const string ACR_4001 = "16";    //: czujnik promieniowania nadfiolotowego
        public const string DIO_4043 = "33";    //: dwukanałowy dozorowo analizujący
        public const string DOR_4043 = "34";    //: dwukanałowy optyczno - termiczny
        public const string TUN_4043 = "35";    //: dwukanałowy dozorowy wieloskryterialny
        public const string DUR_4043 = "38";    //: jednomodułowy optyczno-termiczny
        public const string ROP_4001 = "48";    //: radiowy optyczno - termiczny
        public const string ROP_4007 = "54";    //: radiowy optyczny
        public const string EKS_4001 = "64";    //: moduł wejść sterujących / kod 2004
        public const string EWS_4001 = "65";    //: moduł wyjść sterujących
        public const string EWK_4001 = "66";    //: moduł wyjść sterujących w obudowie do montażu w tablicy kontrolnej
        public const string EKS_6040 = "67";    //: moduł wejść sterujących / kod 2450
        public const string EKS_6004 = "68";    //: moduł wejść sterujących / kod 2002        
        public const string EKS_6022 = "69";    //: moduł wyjść sterujących / kod 2450
        public const string EKS_6044 = "70";    //: moduł wejść sterujących / kod 2403
        public const string EKS_6202 = "71";    //: moduł wyjść sterujących / kod 2013        
        public const string EKS_6400 = "72";    //: moduł wejść sterujących / kod 2450
        public const string SAL_4001 = "80";    //: moduł aerozolowy automatycznego gaszenia
        public const string SAW_6001 = "81";    //: moduł aerozolo-wodny automatycznego gaszenia
        public const string SAW_6006 = "82";    //: moduł aerozolo-wodny automatycznego gaszenia
        public const string UCS_4000 = "96";       //:  uniwersalny moduł wejść/wyjść sterujących; funkcja jest konfigurowana programowo
        public const string UCS_6000 = "97";    //: uniwersalny moduł wejść/wyjść sterujących; funkcja jest konfigurowana programowo
        public const string EKS_6222P = "112";    //: wyjście sterujące z kontrolą pętli
        public const string SAB_6001 = "83";    //: moduł aerozolowy automatycznego gaszenia
        public const string SAB_6006 = "84";    //: moduł aerozolowy automatycznego gaszenia

        // nowe
        public const string CDG_6000 = "101";   //: Centrala gaszenia CDG 6000
        public const string Small_CDG_6000 = "100"; //: Mala Centrala gaszenia 6052
        public const string IGNIS_2500 = "102"; //: Masowe czujki Ignis 2500
        public const string PZB_6000 = "103";   //: Masowe czujki PZ-B 6000

        // do NSP4900
        public const string DOT_6043 = "44";
        public const string TUN_6043 = "37";    //: dwukanałowy dozorowy wieloskryterialny

        // do NSP3000
        public const string SAW_3001 = "85";    //: moduł aerozolowo-wodny automatycznego gaszenia
        public const string SAW_3006 = "86";    //: moduł aerozolowo-wodny automatycznego gaszenia
        public const string SAB_3001 = "87";    //: moduł aerozolowy automatycznego gaszenia
        public const string SAB_3006 = "88";    //: moduł aerozolowy automatycznego gaszenia

        /// <summary>
        /// Declared last but its code is 12, so keep every code unique when adding entries.
        /// </summary>
        public const string DOT_6046 = "12";    //: jednomodułowy termiczny
    }
}
