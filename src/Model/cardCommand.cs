/*
 * Byte constants used to build card command frames: an uppercase command letter, lowercase option
 * letters under each command, small numeric selector values, width-marker bytes and head and tail
 * lengths. All members are compile-time constants and the struct holds no instance data. Option
 * letters are reused across commands, so an option byte only has meaning together with its command
 * byte: 'b' is buzz_melody under 'M', profileAction under 'A' and keyName under 'K'.
 */
namespace CCCT.Model
{
    public struct cardCommand
    {
        /// <summary>
        /// Four marker bytes at the very top of the byte range, 0xFC to 0xFF, named for integer
        /// widths of 8, 16, 32 and 64 bits.
        /// </summary>
        public const byte size_int8 = 0xFC;
        public const byte size_int16 = 0xFD;
        public const byte size_int32 = 0xFE;
        public const byte size_int64 = 0xFF;

        public const byte clearOption = (byte)'a';

        /// <summary>
        /// The large head is one longer than the small head, 3 against 2, while the tail length is
        /// fixed at 2.
        /// </summary>
        public const int smallHeadLen = 2;
        public const int largeHeadLen = 3;
        public const int tailLen = 2;
	
        /// <summary>
        /// Under 'M', the values 0 to 2 are numeric selectors while melody and volume are letters;
        /// buzz_melody_silent and buzz_melody_confirm reuse the values 0 and 1 of buzz_card and
        /// buzz_key.
        /// </summary>
        public const byte buzzCmd             = (byte)'M';
        public const byte buzz_card           = 0;
		public const byte buzz_key            = 1;
		public const byte buzz_other          = 2;
		public const byte buzz_melody         = (byte)'b';
		public const byte buzz_volume         = (byte)'c';
		public const byte buzz_melody_silent  = 0;
		public const byte buzz_melody_confirm = 1;
	
        public const byte miscCmd              = (byte)'N';
        public const byte miscUnitAddress      = (byte)'l';
        public const byte miscCodePage         = (byte)'m';
        /// <summary>
        /// Active and idle panel settings come as Lo/Hi pairs on adjacent letters, 'c' and 'd' for
        /// active, 'g' and 'h' for idle.
        /// </summary>
        public const byte miscPanelActiveLo    = (byte)'c';
        public const byte miscPanelActiveHi    = (byte)'d';
        public const byte miscPanelIdleLo      = (byte)'g';
        public const byte miscPanelIdleHi      = (byte)'h';
        public const byte miscFlashYellowLEDLostComm = (byte)'n';
        public const byte miscKeyPadBacklight  = (byte)'o';
        public const byte miscBlockNFC         = (byte)'v';
        public const byte miscLedMode          = (byte)'x';
        public const byte miscTamperOutYellowIn= (byte)'y';
        public const byte miscWiegand8or4bitmode = (byte)'z';
        /// <summary>
        /// '{' is the byte that directly follows 'z' in ASCII.
        /// </summary>
        public const byte miscHeartbeatEnable  = (byte)'{';

        public const byte frameCmd             = (byte)'B';
		/// <summary>
		/// Numeric frame selectors skip 1; red, yellow and green each have a response value with
		/// their idle value one above it (2/3, 4/5, 6/7).
		/// </summary>
		public const byte frameIdle 		   = 0;
		public const byte frameRedResponse     = 2;
		public const byte frameRedIdle  	   = 3;
		public const byte frameYellowResponse  = 4;
		public const byte frameYellowIdle      = 5;
		public const byte frameGreenResponse   = 6;
		public const byte frameGreenIdle       = 7;
		/// <summary>
		/// The on and off settings mirror each other six letters apart: colour 'b'/'h', red
		/// 'c'/'i', green 'd'/'j', blue 'e'/'k', time 'f'/'l', fade 'g'/'m'.
		/// </summary>
		public const byte frameColorOn	       = (byte)'b';
		public const byte frameRedOn	       = (byte)'c';
		public const byte frameGreenOn		   = (byte)'d';
		public const byte frameBlueOn		   = (byte)'e';
		public const byte frameTimeOn		   = (byte)'f';
		public const byte frameFadeIn		   = (byte)'g';
		public const byte frameColorOff	       = (byte)'h';
		public const byte frameRedOff	       = (byte)'i';
		public const byte frameGreenOff		   = (byte)'j';
		public const byte frameBlueOff		   = (byte)'k';
		public const byte frameTimeOff		   = (byte)'l';
		public const byte frameFadeOut		   = (byte)'m';
		public const byte frameCycleTime	   = (byte)'n';
		/// <summary>
		/// frameColor_Black has the same value, 4, as frameYellowResponse, so the number alone does
		/// not tell them apart.
		/// </summary>
		public const byte frameColor_Black     = 4;
	
        public const byte timeoutCmd           = (byte)'C';
        /// <summary>
        /// Timeout selectors are not contiguous: 3 and 6 to 9 have no name here.
        /// </summary>
        public const byte timeoutConfigCard    = 0;
        public const byte timeoutKeyDebounce   = 1;
        public const byte timeoutCardHoldoff   = 2;
        public const byte timeoutDisplay       = 4;
        public const byte timeoutKeyPad        = 5;
        public const byte timeoutCardRepeat    = 10;
        public const byte timeoutSetValue      = (byte)'b';
	
        public const byte profileCmd               = (byte)'A';
        /// <summary>
        /// Profile options use the consecutive letters 'b' to 'n' with none skipped.
        /// </summary>
        public const byte profileAction            = (byte)'b';
        public const byte profileApplication       = (byte)'c';
        public const byte profileBlock             = (byte)'d';
        public const byte profileFileID            = (byte)'e';
        public const byte profileOffset            = (byte)'f';
        public const byte profileLength            = (byte)'g';
        public const byte profileMode              = (byte)'h';
        public const byte profileKeyStoreIndex     = (byte)'i';
        public const byte profileCardKeyIndex      = (byte)'j';
        public const byte profileCardAuthentication= (byte)'k';
        public const byte profileDiversify         = (byte)'l';
        public const byte profileDataFormat        = (byte)'m';
        public const byte profileOutLength         = (byte)'n';
	
        /// <summary>
        /// profileClassic and profilePlusSL1 both equal 1, so those two names give the same byte.
        /// </summary>
        public const byte profileUltralight       = 0;
        public const byte profileClassic          = 1;
        public const byte profilePlusSL1          = 1;
        public const byte profileVCA              = 2;
        public const byte profilePlusSL2          = 3;
        public const byte profilePlusSL3          = 4;
        public const byte profileDesFire          = 5;
	
        public const byte keyCmd     = (byte)'K';
        public const byte keyName    = (byte)'b';
        public const byte keyType    = (byte)'c';
        public const byte keyVersion = (byte)'d';
        public const byte keyData    = (byte)'e';

        public const byte fileSystemCmd  = (byte)'I';
        public const byte fileEraseFiles = 3;
	
        /// <summary>
        /// end is 'E', the same value as ascii.byte_E.
        /// </summary>
        public const byte end            = (byte)'E';

        /// <summary>
        /// Nested without an access modifier, so private to the struct; each member maps to its own
        /// character code, uppercase A to S, lowercase a to z, and '{' as byte_0x7b.
        /// </summary>
        enum ascii : byte
        {
            byte_A = ((byte)'A'),
            byte_B = ((byte)'B'),
            byte_C = ((byte)'C'),
            byte_D = ((byte)'D'),
            byte_E = ((byte)'E'),
            byte_F = ((byte)'F'),
            byte_G = ((byte)'G'),
            byte_H = ((byte)'H'),
            byte_I = ((byte)'I'),
            byte_J = ((byte)'J'),
            byte_K = ((byte)'K'),
            byte_L = ((byte)'L'),
            byte_M = ((byte)'M'),
            byte_N = ((byte)'N'),
            byte_O = ((byte)'O'),
            byte_P = ((byte)'P'),
            byte_Q = ((byte)'Q'),
            byte_R = ((byte)'R'),
            byte_S = ((byte)'S'),
            byte_a = ((byte)'a'),
            byte_b = ((byte)'b'),
            byte_c = ((byte)'c'),
            byte_d = ((byte)'d'),
            byte_e = ((byte)'e'),
            byte_f = ((byte)'f'),
            byte_g = ((byte)'g'),
            byte_h = ((byte)'h'),
            byte_i = ((byte)'i'),
            byte_j = ((byte)'j'),
            byte_k = ((byte)'k'),
            byte_l = ((byte)'l'),
            byte_m = ((byte)'m'),
            byte_n = ((byte)'n'),
            byte_o = ((byte)'o'),
            byte_p = ((byte)'p'),
            byte_q = ((byte)'q'),
            byte_r = ((byte)'r'),
            byte_s = ((byte)'s'),
            byte_t = ((byte)'t'),
            byte_u = ((byte)'u'),
            byte_v = ((byte)'v'),
            byte_w = ((byte)'w'),
            byte_x = ((byte)'x'),
            byte_y = ((byte)'y'),
            byte_z = ((byte)'z'),
            byte_0x7b = ((byte)'{'),
        };
    }
}
