/*
 * Declares P/Invoke bindings to exports of the native YLE280_API.dll; the exports are named for
 * opening a port, requesting, selecting and halting a card, loading and changing keys, reading and
 * writing 16-byte blocks, driving a buzzer and LEDs, and converting between hex and text. The
 * class keeps no state, so each call goes straight to the DLL. The runtime loads the DLL on the
 * first call, and that call throws DllNotFoundException if Windows cannot find it. Every binding
 * uses stdcall, returns the native Int32 unchecked and sets SetLastError, so
 * Marshal.GetLastWin32Error can be read right after any call. Byte arrays are blittable, so they
 * are pinned and passed as bare pointers to the caller's own memory.
 */
using System;
using System.Runtime.InteropServices;

namespace BravoVo.CardService
{
    namespace YLE280
    {
        public class YLE280_M1_Common
        {
            /// <summary>
            /// inComPort crosses as a plain 32-bit integer, and nothing here interprets the
            /// returned Int32. Any test for success is left to the caller.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_Open",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_Open(
            Int32 inComPort
            );

            /// <summary>
            /// Close takes no port number, so whatever it closes is identified by state kept inside
            /// the native library, not by anything passed from here.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_Close",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_Close();

            /// <summary>
            /// Takes no arguments, so the returned Int32 is the only result, alongside the
            /// last-error value that SetLastError preserves.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_Reset",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_Reset();

            /// <summary>
            /// There is no output buffer, so any card-type information comes back only as the
            /// returned Int32.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_GetCardType",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_GetCardType();

            /// <summary>
            /// The caller allocates serialNoBuff with at least 4 bytes. SizeConst does not grow a
            /// shorter array, because only the pinned array's address reaches native code. Bytes
            /// the library writes there are visible in the same array after the call.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_GetSerialNo",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_GetSerialNo(
             [MarshalAs(UnmanagedType.LPArray, SizeConst = 4)]
            Byte[] serialNoBuff
            );
            /// <summary>
            /// This binds a separate export whose name differs only by the doubled underscore. The
            /// C# name mirrors EntryPoint so both declarations can coexist, and the 4-byte buffer
            /// contract is the same.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280__GetSerialNo",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280__GetSerialNo(
             [MarshalAs(UnmanagedType.LPArray, SizeConst = 4)]
            Byte[] serialNoBuff
            );

            /// <summary>
            /// The serialNoBuff type and 4-byte size match GetSerialNo, so an array filled by that
            /// call can be passed here unchanged.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_SelectCard",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_SelectCard(
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 4)]
            Byte[] serialNoBuff
            );
            /// <summary>
            /// This is the doubled-underscore twin of SelectCard, bound to its own export with an
            /// identical signature and buffer size.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280__SelectCard",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280__SelectCard(
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 4)]
            Byte[] serialNoBuff
            );

            /// <summary>
            /// No argument names a card, so the target is whatever the native library currently
            /// holds.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_HaltCard",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_HaltCard();

            /// <summary>
            /// inMode passes through as a raw integer with no range check or enum on the managed
            /// side, so the accepted values are set by the native library alone.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_Request",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_Request(
            Int32 inMode
            );

            /// <summary>
            /// Sector, block and mode travel as three raw integers, with no validation here, so
            /// out-of-range numbers reach the native library exactly as given.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_Authentication",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_Authentication(
            Int32 inSectorNo,
            Int32 inBlockNo,
            Int32 inMode
            );

            /// <summary>
            /// inKeybuff must hold at least 80 bytes. Native code receives only a pointer and no
            /// length, so that size is a contract the caller has to meet.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_TransKey",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_TransKey(
            Int32 inSectorNo,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 80)]
            Byte[] inKeybuff
            );
            /// <summary>
            /// This is the doubled-underscore twin of TransKey, with the same sector integer and
            /// the same 80-byte key buffer.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280__TransKey",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280__TransKey(
            Int32 inSectorNo,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 80)]
            Byte[] inKeybuff
            );

            /// <summary>
            /// The call takes three caller buffers of 6, 6 and 3 bytes for key A, key B and the
            /// control word, plus sector and mode integers. Each array is passed as a bare pointer,
            /// so each must be at least its SizeConst long.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_ModifyKey",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_ModifyKey(
            Int32 inSectorNo,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 6)]
            Byte[] inKeyAbuff,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 6)]
            Byte[] inKeyBbuff,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)]
            Byte[] inCtrlWord,
            Int32 inMode
            );
            /// <summary>
            /// This is the doubled-underscore twin of ModifyKey, bound to a separate export with
            /// the same 6, 6 and 3-byte buffer sizes.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280__ModifyKey",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280__ModifyKey(
            Int32 inSectorNo,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 6)]
            Byte[] inKeyAbuff,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 6)]
            Byte[] inKeyBbuff,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)]
            Byte[] inCtrlWord,
            Int32 inMode
            );

            /// <summary>
            /// The caller allocates readBuff with at least 16 bytes. The array is pinned, so
            /// whatever the library writes lands directly in it, with no copy back needed.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_ReadBlock",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_ReadBlock(
            Int32 inBlockNo,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 16)]
            Byte[] readBuff,
            Int32 inMode
            );
            /// <summary>
            /// This is the doubled-underscore twin of ReadBlock, with the same 16-byte readBuff
            /// filled in place.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280__ReadBlock",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280__ReadBlock(
            Int32 inBlockNo,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 16)]
            Byte[] readBuff,
            Int32 inMode
            );

            /// <summary>
            /// writeBuff must be at least 16 bytes because only a pointer crosses the boundary, so
            /// a shorter payload has to be placed in a 16-byte array first.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_WriteBlock",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_WriteBlock(
            Int32 inBlockNo,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 16)]
            Byte[] writeBuff,
            Int32 inMode
            );
            /// <summary>
            /// This is the doubled-underscore twin of WriteBlock, with the same 16-byte buffer and
            /// the same raw block and mode integers.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280__WriteBlock",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280__WriteBlock(
            Int32 inBlockNo,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 16)]
            Byte[] writeBuff,
            Int32 inMode
            );

            /// <summary>
            /// inTime goes through as a raw integer, and this binding fixes no unit or range for
            /// it.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_PlayBuzzer",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_PlayBuzzer(
            Int32 inTime
            );

            /// <summary>
            /// The buzzer on and off pair takes no arguments and reports only through the returned
            /// Int32.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_BuzzerOn",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_BuzzerOn();

            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_BuzzerOff",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_BuzzerOff();

            /// <summary>
            /// The red and green LED on and off declarations all take no arguments and report only
            /// through the returned Int32.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_RedLedOn",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_RedLedOn();

            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_RedLedOff",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_RedLedOff();

            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_GreenLedOn",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_GreenLedOn();

            [DllImport("YLE280_API.dll",
            EntryPoint = "YLE280_GreenLedOff",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 YLE280_GreenLedOff();


            /// <summary>
            /// The text arrives as a byte[], so CharSet.Auto plays no part and the caller must
            /// encode the string to bytes first. The sizes fit two hex characters per byte: a
            /// 64-character input fills all 32 bytes of outHex. No length is passed, so the native
            /// side decides where the input ends.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "UB_Str2Hex",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 UB_Str2Hex(
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 64)]
            Byte[] inStr,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 32)]
            Byte[] outHex
            );

            /// <summary>
            /// inLen gives how many inHex bytes to convert. At two characters per byte, inLen 16
            /// yields 32 characters, and inLen 32, the whole inHex size, fills all 64 bytes of
            /// outStr. The caller must decode outStr back into a string.
            /// </summary>
            [DllImport("YLE280_API.dll",
            EntryPoint = "UB_Hex2Str",
            CharSet = CharSet.Auto,
            SetLastError = true,
            ExactSpelling = false,
            CallingConvention = CallingConvention.StdCall)
            ]
            public static extern Int32 UB_Hex2Str(
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 32)]
            Byte[] inHex,
            Int32 inLen,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 64)]
            Byte[] outStr
            );


        }//end M1
    }
}
