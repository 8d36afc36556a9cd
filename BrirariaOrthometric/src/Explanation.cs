/*
 * Console help screens for the input file formats. Print shows a numbered menu, reads the reply
 * and prints the matching explanation text, pausing after each page until the user presses Enter.
 * The strings are plain data read only by Print, and Print's return value tells the caller whether
 * to go back to the main program or stop.
 */
namespace Briraria.Orthometric
{
    internal static class Explanation
    {
        /// <summary>
        /// Menu prompt. It ends in "-&gt; " without a newline, so the reply is typed on the same
        /// line. The numbers shown here must match the values tested in Print.
        /// </summary>
        static string Which = @"Which format would you like explained?
   1 = Free Format Type 1               
   2 = Free Format Type 2               
   3 = NGS Blue Book Format             
  99 = Return to the main program       
   0 = End Program                      
  -> ";

        /// <summary>
        /// Help text for the first free format: station name in columns 1-40, then latitude and
        /// longitude in 41-80, each given as two, four or six numbers. The two ruler lines near the
        /// end let the reader count columns in the samples above them.
        /// </summary>
        public static string FF1 = @"
----------------------------------------------------------------------
 1 = Free Format (For Geoid) Type 1 : 
ALL THE SAMPLES BELOW ARE VALID FORMAT 130 59.987654321 077 59.987654321  
BM1027                                  50 75 
XX8063                                          45.3 078 
                 AIRPORT SC1               47 18.55 107 46 
                                         30 17 089 01 
           CORNER MARKER                 48 14 17 120 07 41.247 
 DATA PT #4077                             42 42 42.4242   104 04 04.44445 
        this one should be out of bounds    -89 359 
Bangor ME                                  44 47 59.0 68 49 11 
   Miami FL                                  25 49 11  80 16 47.0 
San Diego CA                               32 43 47     117 10 11 
Seattle WA                                 47.45     122.30 
   Anchorage AK                                61.17 150.02
Honolulu HI                               21 21 0     157 55 47
           Guam                                       13.5000  215.2
Northern Mariana Island                   17.1234 214.056
BAKER ISLAND                             0 12 15    176 28 06.34534
HOWLAND ISLAND                             0 48     176 38
 JARVIS ISLAND                           -0 02     160 02
LIHUE KAUAI ISLAND                         21 59    159 23
PALMYRA ISLAND                            5 52      162 05
American Samoa                                 -14 20     170 00
San Juan PR                              18 28  066 07
St. John USVI                               18.3333 64.7333
SE Hawaii NAD83 (PA11) W0 from USGG2012 18.1    154.1
NW Hawaii NAD83 (PA11) W0 from USGG2012 23.9    160.9
SE Guam&Mariana NAD83(MA11)GUVD04&NMVD0311.1    214.1  
NW Guam&Mariana NAD83(MA11)GUVD04&NMVD0317.9    216.9
SE American Samoa NAD83 (PA11) ASVD02   -16.9   168.1
NW American Samoa NAD83 (PA11) ASVD02   -11.1   173.9
SE P.Rico/USVI NAD83(2011) PRVD02&VIVD0915.1    064.1  
NW P.Rico/USVI NAD83(2011) PRVD02&VIVD0920.9     68.9
SE Conterminous US NAD83 (2011) NAVD88  24.1    060.1
NW Conterminous US NAD83 (2011) NAVD88  57.9    129.9
SE Alaska          NAD83 (2011) NAVD88  49.1    126.1
NW Alaska          NAD83 (2011) NAVD88  71.9    187.9
<----- Columns 01-40 for mark ID ------>
                                        <------ Columns 41-80 for lat lon ----->
         1         2         3         4         5         6         7         8
12345678901234567890123456789012345678901234567890123456789012345678901234567890
RULES FOR GEOID FREE FORMAT TYPE 1 :
This is an ASCII format, where the first 40 characters  
   of each record may contain the station name or be blank.
The rest of the record (characters 41-80) must contain  
   the latitude and longitude in one of three formats:     
  (a) (two numbers)  decimal/integer degrees           
  (b) (four numbers) integer degrees, decimal/integer minutes
  (c) (six numbers)  integer degrees, integer minutes, decimal/integer seconds
The latitude must be positive North. 
The longitude can be positive east or west; 
   the user selects which was used when running the program.
                         (Hit RETURN to continue)";

        /// <summary>
        /// Help text for the second free format, the mirror of FF1: latitude and longitude in
        /// columns 1-32, with the name after them.
        /// </summary>
        public static string FF2 = @"
----------------------------------------------------------------------
 2 = Free Format (For Geoid) Type 2 : 
30 59.987654321 077 59.987654321ALL THE SAMPLES BELOW ARE VALID FORMAT 2
         45.3 078               XX8063 
  47 18.55 107 46                               AIRPORT SC1 
30 17 089 01 
48 14 17 120 07 41.247                    CORNER MARKER 
 42 42 42.4242 104 04 04.44445  DATA PT #4077 
   -89 359                                  this one should be out of bounds 
44 47 59.0    068 49 11                          Bangor ME 
 25 49 11  80 16 47.0                            Miami FL  
 32 43 47     117 10 11         San Diego CA 
  47.45     122.30              Seattle WA  
 61.17 150.02                             Anchorage AK 
 21 21 0     157 55 47                          Honolulu HI
 13.5000  215.2                                     Guam 
17.1234 214.056                         Northern Mariana Island
 0 12 15    176 28 06.34534                         BAKER ISLAND
 0 48     176 38                         HOWLAND ISLAND
  -0 02     160 02                            JARVIS ISLAND
 21 59    159 23                            LIHUE KAUAI ISLAND
 5 52      162 05                            PALMYRA ISLAND
 -14 20     170 00                          American Samoa
 18 28  066 07                          San Juan PR
 18.3333 64.7333                          St. John USVI 
 18.1    154.1                  SE Hawaii          NAD83 (PA11) W0 from USGG2012
 23.9    160.9                  NW Hawaii          NAD83 (PA11) W0 from USGG2012
 11.1    214.1                  SE Guam & Mariana  NAD83 (MA11) GUVD04 & NMVD03
 17.9    216.9                  NW Guam & Mariana  NAD83 (MA11) GUVD04 & NMVD03
-16.9    168.1                  SE American Samoa  NAD83 (PA11) ASVD02 
-11.1    173.9                  NW American Samoa  NAD83 (PA11) ASVD02 
 15.1    064.1                  SE P.Rico/USVI     NAD83 (2011) PRVD02 & VIVD09
 20.9    068.9                  NW P.Rico/USVI     NAD83 (2011) PRVD02 & VIVD09
 24.1    060.1                  SE Conterminous US NAD83 (2011) NAVD88 
 57.9    129.9                  NW Conterminous US NAD83 (2011) NAVD88 
 49.1    126.1                  SE Alaska          NAD83 (2011) NAVD88 
 71.9    187.9                  NW Alaska          NAD83 (2011) NAVD88 
<-- Columns 1-32 for lat lon -->
                                <--------- Columns 33-80 for mark ID ---------->
         1         2         3         4         5         6         7         8
12345678901234567890123456789012345678901234567890123456789012345678901234567890
RULES FOR GEOID FREE FORMAT TYPE 2 : 
This is an ASCII format, where the last 40 characters  
   of each record may contain the station name or be blank.
The first 32 characters of the record (characters 1-32)
   must contain the latitude and longitude in one of three formats:     
  (a) (two numbers)  decimal/integer degrees           
  (b) (four numbers) integer degrees, decimal/integer minutes
  (c) (six numbers)  integer degrees, integer minutes, decimal/integer seconds
The latitude must be positive North. 
The longitude can be positive east or west; 
   the user selects which was used when running the program.
                         (Hit RETURN to continue)";

        /// <summary>
        /// First page of the Blue Book explanation. Print shows BBF2 right after it, so this option
        /// takes two pauses.
        /// </summary>
        public static string BBF = @"
----------------------------------------------------------------------
 3 = NGS Blue Book Format : 
 NGS Horizontal (Vol 1) Blue Book format - 
*80* (Control Point) and *86* (Combo Height) Records.
INTG uses information from the *80* and *86* records in Blue Book files. 
The Station Serial Number(SSN), 
and the Latitude and the Longitude
are read from the *80* records.  
The rest of the record is ignored. 
Only the *86* record is modified by INTG - 
The *80* records and all other records are 
passed through without change to the output file.
Any *84* records are deleted.
Information in cols 36-43 in the *86* record is created by INTG.

For more information on this format, please refer to: 
   \'Input Formats and Specifications of the \
National Geodetic Survey Data Base\' 
   \'Volume 1. Horizontal Control Data\'. 
Published by the Federal Geodetic Control Committee in September 1994 and 
available from: the National Geodetic Survey, NOAA, Silver Spring, MD 20910. 
                         (Hit RETURN to continue)";

        /// <summary>
        /// Second page: one sample pair of records, the first carrying the position and the second
        /// the line whose geoid fields get filled in.
        /// </summary>
        public static string BBF2 = @"The following input example is *80* and *86* records \
from a Blue Book file: 
004560*80*0096KNOXVILLE CT HSE              411906578  N0930548534  W 277  MIA33
004565*86*0096 any geoid values in here     will be overwritten if ssn matches  
                         (Hit RETURN to continue)";


        /// <summary>
        /// Returns false when the user chooses to end the program and true when the user chooses to
        /// return to the main program, or false when the input ends. Any other number keeps looping
        /// and shows the menu again.
        /// </summary>
        public static bool Print()
        {
            // Loops until the user picks 0 or 99 or input ends. Every other outcome, including
            // reading an explanation page, comes back here and shows the menu again.
            while (true)
            {
                System.Console.Write(Which);

                string szLine = System.Console.ReadLine();
                // ReadLine gives null at end of input, for example when stdin is a redirected file
                // that has run out. Returning here keeps the menu from looping forever on no
                // input.
                if (szLine == null)
                    return false;

                int nWhich = -1;
                // Text that is not an integer, such as "abc" or an empty line, re-shows the menu
                // with no message.
                if (!int.TryParse(szLine, out nWhich))
                    continue;

                // TryParse has succeeded to get here, so this fires only when the user literally
                // typed -1. Other unknown numbers such as 5 fall through every test below and loop
                // without a message.
                if (nWhich == -1)
                {
                    System.Console.Write("\nInvalid input.\n");
                    continue;
                }

                // 0 ends the program; false is the same value given for end of input.
                if (nWhich == 0)
                    return false;

                // 99 is the only way to get true, which tells the caller to resume the main
                // program.
                if (nWhich == 99)
                    return true;

                if (nWhich == 1)
                {
                    // FF1, like FF2 and BBF, opens with a line break, so it starts below the typed
                    // reply.
                    System.Console.Write(FF1);
                    // The line read here only pauses the screen, and its content is discarded. If
                    // input ends at this point, the null is ignored and the ReadLine at the top of
                    // the loop then returns null, giving false.
                    System.Console.ReadLine();
                }
                if (nWhich == 2)
                {
                    System.Console.Write(FF2);
                    System.Console.ReadLine();
                }
                if (nWhich == 3)
                {
                    System.Console.Write(BBF);
                    System.Console.ReadLine();
                    // BBF2 follows BBF after its own pause, giving two pages for this option.
                    System.Console.Write(BBF2);
                    System.Console.ReadLine();
                }
            }
        }
    }
}
