/*
 * Converts between numbers and byte arrays in a chosen byte order, and parses booleans, vectors
 * and percentages from text. In every byte method, asc set to true puts the most significant byte
 * first (big-endian), and false puts the least significant byte first. The float pair stores a
 * value as a fixed-point int with two decimals, so getFloat reads back what getBytes(float) wrote
 * when both calls use the same flag.
 */
using System;



using UnityEngine;

public class TypeConvert {
    public static byte[] getBytes(float s,bool asc) {
        // Scales by 100 and truncates toward zero, so 12.345f becomes 1234 and reads back as
        // 12.34.
        int i = (int) (s * 100);
        return getBytes(i,asc);
    }

    public static float getFloat(byte[] buf, bool asc) {
        float value = getInt(buf, asc);
        return value/100;
    }

    public static byte[] getBytes(short s, bool asc) {
        byte[] buf = new byte[2];
        if (asc) {
            // Filling from the last index with the low byte makes index 0 the most significant
            // byte: 0x1234 gives {0x12, 0x34} here and {0x34, 0x12} in the else branch.
            for (int i = buf.Length - 1; i >= 0; i--) {
                buf[i] = (byte)(s & 0x00FF);
                s >>= 8;
            }
        }
        else {
            for (int i = 0; i < buf.Length; i++) {
                buf[i] = (byte)(s & 0x00FF);
                s >>= 8;
            }
        }
        return buf;
    }

    public static byte[] getBytes(ushort u) {

        // Always high byte first, whatever order the other overloads use.
        return new byte[] { (byte)(u >> 8), (byte)(u & 0xff) };
    }

    public static byte[] getBytes(int s, bool asc) {
        byte[] buf = new byte[4];
        if (asc) {
            for (int i = buf.Length - 1; i >= 0; i--) {
                buf[i] = (byte)(s & 0x000000FF);
                s >>= 8;
            }
        }
        else {
            for (int i = 0; i < buf.Length; i++) {
                buf[i] = (byte)(s & 0x000000FF);
                s >>= 8;
            }
        }
        return buf;
    }

    public static byte[] getBytes(long s, bool asc) {
        byte[] buf = new byte[8];
        if (asc) {// 类似于大端。。
            for (int i = buf.Length - 1; i >= 0; i--) {
                buf[i] = (byte)(s & 0x000000FF);
                s >>= 8;
            }
        }
        else {
            for (int i = 0; i < buf.Length; i++) {
                buf[i] = (byte)(s & 0x000000FF);
                s >>= 8;
            }
        }
        return buf;
    }

    public static short getShort(byte[] buf, bool asc) {
        short r = 0;
        // Any length is accepted: each byte shifts the earlier ones left, so only the last two
        // bytes read are kept and an empty array gives 0. With asc false, reading starts at the
        // end, so {0x34, 0x12} gives 0x1234 and {0xFF, 0xFF} gives -1.
        if (!asc) {
            for (int i = buf.Length - 1; i >= 0; i--) {
                r <<= 8;
                r |= (short)(buf[i] & 0x00ff);
            }
        }
        else {// 大端
            for (int i = 0; i < buf.Length; i++) {
                r <<= 8;
                r |= (short)(buf[i] & 0x00ff);
            }
        }
        return r;
    }

    public static ushort getUshort(byte[] buf, bool asc) {
        ushort r = 0;
        if (!asc) {
            for (int i = buf.Length - 1; i >= 0; i--) {
                r <<= 8;
                r |= (ushort)(buf[i] & 0x00ff);
            }
        }
        else {// 大端
            for (int i = 0; i < buf.Length; i++) {
                r <<= 8;
                r |= (ushort)(buf[i] & 0x00ff);
            }
        }
        return r;
    }

    public static int getInt(byte[] buf, bool asc) {
        int r = 0;
        // A two-byte array is not sign-extended, so with either flag {0xFF, 0xFF} gives 65535
        // rather than -1, and with asc true {0, 0, 1, 0} gives 256.
        if (!asc) {
            for (int i = buf.Length - 1; i >= 0; i--) {
                r <<= 8;
                r |= (buf[i] & 0x000000ff);
            }
        }
        else {// 大端
            for (int i = 0; i < buf.Length; i++) {
                r <<= 8;
                r |= (buf[i] & 0x000000ff);
            }
        }
        return r;
    }

    public static bool GetBool(string value)
    {
        // Only the exact text "0" is false; empty text, null and "false" all give true.
        return value != "0";
    }

    public static bool GetBool(int value)
    {
        return value != 0;
    }

    public static Vector2 GetVector2(string posParams) {
        string[] pos = posParams.Split(',');
        if (pos.Length != 2) {
            return Vector2.zero;
        }
        // Convert.ToSingle parses with the current culture and throws on a non-numeric part, while
        // a wrong number of parts returns zero, e.g. "1,2,3" gives (0,0).
        return new Vector2(Convert.ToSingle(pos[0]), Convert.ToSingle(pos[1]));
    }

    public static Vector3 GetVector3(string posParams) {
        string[] pos = posParams.Split(',');
        if (pos.Length != 3) {
            return Vector3.zero;
        }
        return new Vector3(Convert.ToSingle(pos[0]), Convert.ToSingle(pos[1]), Convert.ToSingle(pos[2]));
    }

    public static Vector3 GetPVector3(string posParams) {
        string[] pos = posParams.Split(',');
        if (pos.Length != 3) {
            return Vector3.zero;
        }
        // The middle part goes through GetPercent, so "1,50%,2" gives (1, 0.5, 2), and a middle
        // part without % gives 0.
        return new Vector3(Convert.ToSingle(pos[0]), GetPercent(pos[1]), Convert.ToSingle(pos[2]));
    }

    public static float GetPercent(string str) {
        try {
            if (str.IndexOf("%") != -1) {
                // The number directly before % counts, so "12.5%" gives 0.125. A lone "%"
                // throws inside the try, which logs and returns 0. Text without % returns 0.
                System.Text.RegularExpressions.Match mat = System.Text.RegularExpressions.Regex.Match(str, @"(\d*\.?\d*)%");
                return Convert.ToSingle(mat.Groups[1].ToString()) / 100.0f;
            }
        } catch (Exception e) {
            Log.Error(string.Format("TypeConvert GetPercent error !!! str={0},message={1}",str,e.Message));
        }
        return 0f;
    }
}
