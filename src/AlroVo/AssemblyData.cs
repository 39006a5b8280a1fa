using System;
using System.Reflection;

namespace AlroVo
{
    class AssemblyData
    {
        /// <summary>
        /// All five out values are assigned on every path, so callers can use them directly after
        /// the call.
        /// </summary>
        public static void GetData( Assembly myAss, Assembly zalmetroDrvAss, string defaultZalmetroDrvVersion, out string title, out string myVersion, out string copyright, out string zalmetroDrvVersion, out string company )
        {
            // finding the assembly attributes for the current code
            object[] assemblyAttributes;

            // Only the first attribute returned is used.
            assemblyAttributes = myAss.GetCustomAttributes( typeof( AssemblyTitleAttribute ), false );
            if ( assemblyAttributes.Length > 0 )
                title = ( ( AssemblyTitleAttribute )assemblyAttributes[0] ).Title;
            else
                title = String.Empty;

            assemblyAttributes = myAss.GetCustomAttributes( typeof( AssemblyFileVersionAttribute ), false );
            if ( assemblyAttributes.Length > 0 )
                myVersion = "V" + ( ( AssemblyFileVersionAttribute )assemblyAttributes[0] ).Version;
            else
                myVersion = String.Empty;

            assemblyAttributes = myAss.GetCustomAttributes( typeof( AssemblyCopyrightAttribute ), false );
            if ( assemblyAttributes.Length > 0 )
                copyright = ( ( AssemblyCopyrightAttribute )assemblyAttributes[0] ).Copyright;
            else
                copyright = String.Empty;

            // With no separate driver assembly, or with the same assembly as myAss, the supplied
            // default is logged and used. For example, a default of '2.1' gives 'ZalmetroDrv:
            // V2.1'.
            if ( zalmetroDrvAss == null || myAss.Equals( zalmetroDrvAss ) )
            {
                ZalmetroLog.WriteLine( "omandrv version: <" + defaultZalmetroDrvVersion + ">" );
                zalmetroDrvVersion = "ZalmetroDrv: V" + defaultZalmetroDrvVersion;
            }
            else
            {
                // Stays empty when the full name contains no 'Version' part.
                zalmetroDrvVersion = String.Empty;
                if ( zalmetroDrvAss != null )
                {
                    string verString = zalmetroDrvAss.FullName;
                    int startPos = verString.IndexOf( "Version" );
                    if ( startPos > -1 )
                    {
                        // Takes text up to the next comma or the end. "Name, Version=a.b.c.d,
                        // Culture=..." becomes "ZalmetroDrv: Va.b.c.d".
                        int endPos = verString.IndexOf( ",", startPos );
                        // A version at the very end of the full name has no trailing comma, so the
                        // string's end closes the substring.
                        if ( endPos < 0 )
                            endPos = verString.Length;
                        ZalmetroLog.WriteLine( "omandrv version: <" + verString + ">" );
                        zalmetroDrvVersion = ( "ZalmetroDrv: " + verString.Substring( startPos, endPos - startPos ) );
                        zalmetroDrvVersion = zalmetroDrvVersion.Replace( "Version=", "V" );
                    }
                }
            }

            // Company is read last, after the driver version, with the same empty-string fallback
            // as the other attributes.
            assemblyAttributes = myAss.GetCustomAttributes( typeof( AssemblyCompanyAttribute ), false );
            if ( assemblyAttributes.Length > 0 )
                company = ( ( AssemblyCompanyAttribute )assemblyAttributes[0] ).Company;
            else
                company = String.Empty;
        }
    }
}
