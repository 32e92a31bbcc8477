/*
 * Turns a key press into the one-character string it types, and a character back into key
 * arguments, using a table built once and keyed by an integer that packs an adjusted Key value,
 * the platform key code and the Shift state. Modifier state combines the live WPF keyboard with
 * static flags that internal code can set, and every caller in the process shares these flags.
 * GetKeyString folds a key into that integer and looks it up, while GetKeyArgs walks the same
 * table in reverse. Both get the table through GetCharacterMap, which builds it on first use, so
 * callers need no setup step.
 */
namespace C1.WPF
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Internal utilities class for all keyboard handling.
    /// </summary>
    public static class KeyboardUtil
    {
        #region statics
        /// <summary>
        /// These flags are overrides set through the internal setters; a true flag reports its
        /// modifier as down whatever the keyboard says, and it stays set until code clears it.
        /// </summary>
        private static bool _shift = false;
        private static bool _ctrl = false;
        private static bool _alt = false;
        /// <summary>
        /// Null until GetCharacterMap first runs; afterwards the same dictionary serves every
        /// lookup.
        /// </summary>
        private static Dictionary<int, char> _charMap;
        #endregion

        #region public
        /// <summary>
        /// Gets a value indicating whether is shift pressed.
        /// </summary>
        public static bool Shift
        {
            get
            {
                // Either source is enough, so a false _shift cannot hide a Shift key that is
                // physically held; Ctrl and Alt below follow the same rule.
                return (Keyboard.Modifiers & ModifierKeys.Shift) > 0 || _shift;
            }
            internal set
            {
                _shift = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is ctrl pressed.
        /// </summary>
        public static bool Ctrl
        {
            get
            {
                return (Keyboard.Modifiers & ModifierKeys.Control) > 0 || _ctrl;
            }
            internal set
            {
                _ctrl = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether alt is pressed
        /// </summary>
        public static bool Alt
        {
            get
            {
                return (Keyboard.Modifiers & ModifierKeys.Alt) > 0 || _alt;
            }
            internal set
            {
                _alt = value;
            }
        }
        #endregion

        #region internal
        /// <summary>
        /// Gets a value indicating whether is ctrl pressed.
        /// </summary>
        internal static bool Command
        {
            get
            {
                // Command is simply the Ctrl state, including the _ctrl override.
                return Ctrl;
            }
        }

        internal static string GetKeyString(KeyEventArgs e)
        {
            // Wraps the WPF event args so both overloads share one lookup path.
            return KeyboardUtil.GetKeyString(new C1KeyEventArgs(e));
        }

        internal static string GetKeyString(C1KeyEventArgs e)
        {
            // Any Ctrl press, real or forced, means no typed character, so a combination such as
            // Ctrl+C gives null.
            if (Ctrl)
                return null;

            int key = (int)e.Key;

            // The thresholds are tested from the highest down so each key takes exactly one
            // offset; keys below D0 other than Space keep their raw Key value, and Space is forced
            // to 9.
            if (e.Key >= Key.OemSemicolon)
                key = 255;
            else if (e.Key >= Key.Subtract)
                key -= 7;
            else if (e.Key >= Key.NumPad0)
                key -= 6;
            else if (e.Key >= Key.D0)
                key -= 14;
            else if (e.Key == Key.Space)
                key = 9;

            // Puts the adjusted key in the high part and the platform code in the low byte, which
            // GetKeyArgs later splits with >> 8 and & 0xff; the two parts stay apart only while
            // PlatformKeyCode is below 256. Example: Space with PlatformKeyCode 32 gives 9*256+32
            // = 2336.
            key = key * 256 + e.PlatformKeyCode;
            // An unshifted key uses the negative value, so one physical key has two entries; the
            // Space example becomes -2336, and both -2336 and 2336 map to a space.
            if (!Shift)
                key *= -1;

            char result;
            // Any combination of key and Shift state that has no entry returns null rather than
            // throwing.
            if (GetCharacterMap().TryGetValue(key, out result))
            {
                return new string(result, 1);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the character map to map keys to characters
        /// </summary>
        /// <returns></returns>
        private static Dictionary<int, char> GetCharacterMap()
        {
            if (_charMap == null)
            {
                // Entries are grouped by sign: negative keys give the unshifted character and
                // positive keys the shifted one. The numpad block has only negative keys, so a
                // numpad key pressed with Shift finds no entry.
                _charMap = new Dictionary<int, char>();
                // Char 32 - Space
                _charMap[-2336] = (char)32;             // SPACE
                // Chars 48 thru 57 - 0 thru 9
                _charMap[-5168] = (char)48;             // 0
                _charMap[-5425] = (char)49;             // 1
                _charMap[-5682] = (char)50;             // 2
                _charMap[-5939] = (char)51;             // 3
                _charMap[-6196] = (char)52;             // 4
                _charMap[-6453] = (char)53;             // 5
                _charMap[-6710] = (char)54;             // 6
                _charMap[-6967] = (char)55;             // 7                
                _charMap[-7224] = (char)56;             // 8
                _charMap[-7481] = (char)57;             // 9
                // Chars 97 thru 122 - a thru z
                _charMap[-7745] = (char)97;             // a
                _charMap[-8002] = (char)98;             // b
                _charMap[-8259] = (char)99;             // c
                _charMap[-8516] = (char)100;            // d
                _charMap[-8773] = (char)101;            // e
                _charMap[-9030] = (char)102;            // f
                _charMap[-9287] = (char)103;            // g
                _charMap[-9544] = (char)104;            // h
                _charMap[-9801] = (char)105;            // i
                _charMap[-10058] = (char)106;           // j
                _charMap[-10315] = (char)107;           // k
                _charMap[-10572] = (char)108;           // l
                _charMap[-10829] = (char)109;           // m
                _charMap[-11086] = (char)110;           // n
                _charMap[-11343] = (char)111;           // o
                _charMap[-11600] = (char)112;           // p
                _charMap[-11857] = (char)113;           // q
                _charMap[-12114] = (char)114;           // r
                _charMap[-12371] = (char)115;           // s
                _charMap[-12628] = (char)116;           // t
                _charMap[-12885] = (char)117;           // u
                _charMap[-13142] = (char)118;           // v
                _charMap[-13399] = (char)119;           // w
                _charMap[-13656] = (char)120;           // x
                _charMap[-13913] = (char)121;           // y
                _charMap[-14170] = (char)122;           // z
                // Chars 186 thru 192 - ; = , - . / `
                _charMap[-65466] = (char)59;            // ;
                _charMap[-65467] = (char)61;            // =
                _charMap[-65468] = (char)44;            // ,
                _charMap[-65469] = (char)45;            // -
                _charMap[-65470] = (char)46;            // .
                _charMap[-65471] = (char)47;            // /
                _charMap[-65472] = (char)96;            // `
                // Chars 219 thru 222 - [ \ ] '                         
                _charMap[-65499] = (char)91;            // [
                _charMap[-65500] = (char)92;            // \
                _charMap[-65501] = (char)93;            // ]
                _charMap[-65502] = (char)39;            // '

                // Shift Version
                // Char 32 - Space
                _charMap[2336] = (char)32;              // SPACE
                // Chars 48 thru 57 - 0 thru 9
                _charMap[5168] = (char)41;              // )
                _charMap[5425] = (char)33;              // !
                _charMap[5682] = (char)64;              // @
                _charMap[5939] = (char)35;              // #
                _charMap[6196] = (char)36;              // $
                _charMap[6453] = (char)37;              // %
                _charMap[6710] = (char)94;              // ^
                _charMap[6967] = (char)38;              // &
                _charMap[7224] = (char)42;              // *
                _charMap[7481] = (char)40;              // (
                // Chars 65 thru 90 - A thru Z
                _charMap[7745] = (char)65;              // A
                _charMap[8002] = (char)66;              // B
                _charMap[8259] = (char)67;              // C
                _charMap[8516] = (char)68;              // D
                _charMap[8773] = (char)69;              // E
                _charMap[9030] = (char)70;              // F
                _charMap[9287] = (char)71;              // G
                _charMap[9544] = (char)72;              // H
                _charMap[9801] = (char)73;              // I
                _charMap[10058] = (char)74;             // J
                _charMap[10315] = (char)75;             // K
                _charMap[10572] = (char)76;             // L
                _charMap[10829] = (char)77;             // M
                _charMap[11086] = (char)78;             // N
                _charMap[11343] = (char)79;             // O
                _charMap[11600] = (char)80;             // P
                _charMap[11857] = (char)81;             // Q
                _charMap[12114] = (char)82;             // R
                _charMap[12371] = (char)83;             // S
                _charMap[12628] = (char)84;             // T
                _charMap[12885] = (char)85;             // U
                _charMap[13142] = (char)86;             // V
                _charMap[13399] = (char)87;             // W
                _charMap[13656] = (char)88;             // X
                _charMap[13913] = (char)89;             // Y
                _charMap[14170] = (char)90;             // Z
                // Chars 186 thru 192 - ; = , - . / `
                _charMap[65466] = (char)58;             // :
                _charMap[65467] = (char)43;             // +
                _charMap[65468] = (char)60;             // <
                _charMap[65469] = (char)95;             // _
                _charMap[65470] = (char)62;             // >
                _charMap[65471] = (char)63;             // ?
                _charMap[65472] = (char)126;             // ~
                // Chars 219 thru 222 - [ \ ] '            
                _charMap[65499] = (char)123;            // {
                _charMap[65500] = (char)124;            // |
                _charMap[65501] = (char)125;            // }
                _charMap[65502] = (char)34;             // "

                // Numpad Versions
                _charMap[-17504] = (char)48;            // 0
                _charMap[-17761] = (char)49;            // 1
                _charMap[-18018] = (char)50;            // 2
                _charMap[-18275] = (char)51;            // 3
                _charMap[-18532] = (char)52;            // 4
                _charMap[-18789] = (char)53;            // 5
                _charMap[-19046] = (char)54;            // 6
                _charMap[-19303] = (char)55;            // 7
                _charMap[-19560] = (char)56;            // 8
                _charMap[-19817] = (char)57;            // 9
                _charMap[-20331] = (char)43;            // +
                _charMap[-20589] = (char)45;            // -
                _charMap[-21103] = (char)47;            // /
                _charMap[-20074] = (char)42;            // *
                _charMap[-20846] = (char)46;            // .
            }

            return _charMap;
        }

        /// <summary>
        /// Returns the keyboard key + modifiers that would produce a given character value.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        internal static C1KeyEventArgs GetKeyArgs(char c)
        {
            // Returns the first entry whose value matches. Characters listed more than once, such
            // as the digits, '-', '+', '/', '*', '.' and space, resolve to whichever entry the
            // dictionary enumerates first.
            foreach (KeyValuePair<int, char> pair in GetCharacterMap())
            {
                if (pair.Value == c)
                {
                    // Math.Abs drops the Shift sign, then the high part becomes Key and the low
                    // byte becomes PlatformKeyCode; for 'a' stored at -7745 that is 7745 >> 8 = 30
                    // and 7745 & 0xff = 65.
                    return new C1KeyEventArgs()
                    {
                        Key = (Key)(Math.Abs(pair.Key) >> 8),
                        PlatformKeyCode = Math.Abs(pair.Key) & 0xff
                    };
                }
            }
            // A character with no entry yields default-constructed args rather than null.
            return new C1KeyEventArgs();
        }
        #endregion                     
    }
}
