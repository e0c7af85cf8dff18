using System;
using System.Linq;

namespace CCCT.Model
{
    /// <summary>
    /// The Default is used when values are missing from a config card.
    /// Also used by Set_Defaults to modify the CCCT GUI.
    /// 
    /// It makes sense to change any or all of this to your needs, it will make Set_Defaults run faster or slightly save on eeprom memory.  
    /// </summary>
    public class DefaultValues
    {
        // Timeout setting (Miliseconds). Identical to Low CPU timeout
        public const UInt64 DisplayTimeout = 7000; 						// This is the timeout when a LOW power command is received. Default: 7000ms
        /// <summary>
        /// Times are in milliseconds, the same unit as DisplayTimeout above.
        /// </summary>
        public const Int32 CardRepeatTimeout = 0; 						// Time that card data will be buffered. Default: 0 = Disabled
        public const Int32 CardHoldoffTimeout = 100;					// Time buzzer and LED are suppressed, raw card data not captured. Default: 100
        public const Int32 PanelTimeout = 30000; 						// This is the timeout when a FULL power command is received. Default: 30000ms

        // Panel brightness LOW (OFF) HIGH (ON)
        public const byte PanelLo  = 0x40;  						// 64=25% Duty cycle, 255=100% Duty cycle
        /// <summary>
        /// 0xFF is 255, a 100% duty cycle, compared with 25% for PanelLo.
        /// </summary>
        public const byte PanelHi  = 0xff;

        // Buzzer Volume, Duty Cycle from 0-1024.
        public const Int32 KeyPressVolume = 0xcc;
        public const Int32 CardReadVolume = 0xcc;
        /// <summary>
        /// 0x3FF is 1023, the top of the 0-1024 range; 0xCC is 204, about a fifth of full volume.
        /// </summary>
        public const Int32 OtherVolume    = 0x3ff;

        // KeyPad backlight
        public const ConfigCard.keyPadBacklight KeyPadBacklight = ConfigCard.keyPadBacklight.AlwaysOn;

        // Coding to define which LED state to show on the Frame LED
        public const Boolean FrameFollowLED = true; 				// Frame LEDS follows Green LED. Default: 1
        public const Boolean FrameFollowRed = true;
        public const Boolean FrameFollowYellow = false;
        public const Boolean FrameFollowGreen = true;
        public const Boolean YellowLedOnLostComm = true;

        // Crypto1, Aes128 128-bit encryption keys (HEX)
        public const String Crypto1Key = "";
        /// <summary>
        /// These empty keys mean no key is configured by default.
        /// </summary>
        public const String AesKey = "";

        // Wiegand, bit=0 OFF(Tamper Tri-State“Hold-Off”) bit=1 ON(Tamper Push-Pull "Active")
        public const Boolean WiegandOptionsEnable = false;

        // Setup the initial TAMPER-OUT / YELLOW-IN to work as either of
        // 0 Tamper
        // 1 Yellow in, to turn on green LED
        // 2 Enable, IOP Printer serial pull-up
        public const Int32 TamperOutYellowIn = 0;

        // Invent a Mode variable to set Wiegand output (Wiegand-1+2) to do
        // 0 Wiegand 26/34/37 bit mode
        // 1 8bit or 4bit card 'button' mode in Wiegand. This also sets Buzzer-ARB
        public const Int32 Wiegand8or4bitmode = 0;

        // Set Heartbeat enable
        public const Boolean HeartbeatEnable = false;

        // Set IdleMode enable
        public const Boolean IdleModeEnable = false;

        // Allow the unit address to be changed
        public static int UnitAddress;

        // Default the colour when IdleMode (changed by A,B,C numbers on keypad)
        public static int IdleColourValue;

        /// <summary>
        /// All values are constants or static fields, so an instance adds no state.
        /// </summary>
        public DefaultValues() { }
    }
}
