/*
 * Lists installed font face names and the character sets a given face supports, by enumerating
 * fonts through GDI on the screen device context. Each public method clears a shared field set,
 * runs EnumFontFamiliesEx with a callback that adds one entry per reported font, then returns that
 * same set instance, so a later call empties the set an earlier caller still holds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace JalneLor
{
    internal class FontHelper
    {
        SortedSet<FontCharSet> fontCharSets = new SortedSet<FontCharSet>();
        public SortedSet<FontCharSet> _GetFontCharSetByFontName(String font)
        {
            LogFont _logFont = new LogFont();
            _logFont.lfFaceName = font;
            _logFont.lfCharSet = FontCharSet.DEFAULT_CHARSET;

            fontCharSets.Clear();
            // The screen DC comes from a window handle of zero; its HDC must be released before
            // the Graphics object is disposed at the end of the using block.
            using( Graphics screen_dc = Graphics.FromHwnd( IntPtr.Zero ) )
            {
                IntPtr screen_hdc = screen_dc.GetHdc();

                NativeMethods.EnumFontFamiliesEx( screen_hdc, _logFont, new EnumFontExDelegate( EnumFontCharSet_Callback ), IntPtr.Zero, 0 );

                screen_dc.ReleaseHdc( screen_hdc );
            }
            // This face gets the symbol charset added even if enumeration did not report it.
            if( font == "Segoe MDL2 Assets" )
            {
                fontCharSets.Add(FontCharSet.SYMBOL_CHARSET);
            }
            return fontCharSets;
        }

        private int EnumFontCharSet_Callback( ref EnumLogFontEx lpelfe, IntPtr lpntme, int FontType, int lParam )
        {
            fontCharSets.Add( lpelfe.elfLogFont.lfCharSet );
            // Returning nonzero tells GDI to keep enumerating.
            return 1;
        }

        SortedSet<String> fontList = new SortedSet<String>();
        public SortedSet<String> _GetInstalledFontList()
        {
            LogFont _logFont = new LogFont();
            _logFont.lfCharSet = FontCharSet.DEFAULT_CHARSET;

            fontList.Clear();
            using( Graphics screen_dc = Graphics.FromHwnd( IntPtr.Zero ) )
            {
                IntPtr screen_hdc = screen_dc.GetHdc();

                NativeMethods.EnumFontFamiliesEx( screen_hdc, _logFont, new EnumFontExDelegate( EnumFontList_Callback ), IntPtr.Zero, 0 );

                screen_dc.ReleaseHdc( screen_hdc );
            }
            return fontList;
        }

        private int EnumFontList_Callback( ref EnumLogFontEx lpelfe, IntPtr lpntme, int FontType, int lParam )
        {
            // A face reported under several charsets appears once, since the sorted set drops
            // duplicate names.
            fontList.Add( lpelfe.elfLogFont.lfFaceName);
            return 1;
        }
    }
}
