/*
 * Formats a time in seconds into short clock strings by writing digit characters into static char
 * buffers and building a new string from each buffer. Adding 48 turns a value from 0 to 9 into its
 * ASCII digit, so each two-digit field expects a value under 100. Every method writes to the same
 * static fields and buffers.
 */
using UnityEngine;


public static class TimeHelperS
{
    private static int intTime = 0;
    private static int minutes = 0;
    private static int seconds = 0;
    private static float fraction = 0;
    
    private static char[] ssmmmDot = new char[] { '0', '0', '.', '0', '0', '0' };
    private static char[] smmmDot = new char[] { '0', '.', '0', '0', '0' };
    private static char[] ssmmm = new char[] { '0', '0', ':', '0', '0', '0' };
    private static char[] ssmm = new char[] { '0', '0', ':', '0', '0' };
    private static char[] mmss = new char[] { '0', '0', ':', '0', '0' };
    
    /// <summary>
    /// For example, 125.7 gives intTime 125, minutes 2 and seconds 5, so the result is "02:05"; the
    /// fraction is dropped, not rounded.
    /// </summary>
    public static string MMSS(float time)
    {
        if (time == 0)
        {
            return "00:00";
        }
        
        intTime = (int)time;
        
        minutes = (intTime/60);
        seconds = intTime%60;
        mmss[0] = (char)((minutes / 10) + 48);
        mmss[1] = (char)((minutes % 10) + 48);
        mmss[3] = (char)((seconds / 10) + 48);
        mmss[4] = (char)((seconds % 10) + 48);
        
        return new string(mmss);
    }
    
    /// <summary>
    /// Minutes are not written, so 65.25 gives seconds 5 and milliseconds 250, and the result is
    /// "05:250".
    /// </summary>
    public static string SSmmm(float time)
    {
        if (time == 0)
        {
            return "00:000";
        }
        
        intTime = (int)time;
        
        minutes = (intTime/60);
        seconds = intTime%60;
        
        fraction = time*1000;
        fraction = fraction%1000;
        
        ssmmm[0] = (char)((seconds / 10) + 48);
        ssmmm[1] = (char)((seconds % 10) + 48);
        ssmmm[3] = (char)((ushort)(fraction / 100) + 48);
        ssmmm[4] = (char)((ushort)(fraction / 10) % 10 + 48);
        ssmmm[5] = (char)((ushort)(fraction % 10) + 48);
        
        return new string(ssmmm);
    }
    
    /// <summary>
    /// Like SSmmm, but keeps only hundredths, truncated: 3.5 gives fraction 500 and the result
    /// "03:50".
    /// </summary>
    public static string SSmm(float time)
    {
        if (time == 0)
        {
            return "00:00";
        }
        
        intTime = (int)time;
        
        minutes = (intTime/60);
        seconds = intTime%60;

        fraction = time * 1000;
        fraction = fraction % 1000f;

        ssmm[0] = (char)((seconds / 10) + 48);
        ssmm[1] = (char)((seconds % 10) + 48);
        ssmm[3] = (char)((ushort)(fraction / 100) + 48);
        ssmm[4] = (char)((ushort)(fraction / 10) % 10 + 48);

        return new string(ssmm);
    }
    
    /// <summary>
    /// Same digits as SSmmm with a dot separator: 12.125 gives "12.125".
    /// </summary>
    public static string SSmmmDot(float time)
    {
        if (time == 0)
        {
            return "00.000";
        }
        
        intTime = (int)time;
        
        minutes = (intTime/60);
        seconds = intTime%60;
        
        fraction = time*1000;
        fraction = fraction%1000;
        
        ssmmmDot[0] = (char)((seconds / 10) + 48);
        ssmmmDot[1] = (char)((seconds % 10) + 48);
        ssmmmDot[3] = (char)((ushort)(fraction / 100) + 48);
        ssmmmDot[4] = (char)((ushort)(fraction / 10) % 10 + 48);
        ssmmmDot[5] = (char)((ushort)(fraction % 10) + 48);
        
        return new string(ssmmmDot);
    }

    /// <summary>
    /// Drops the leading zero for seconds below 10: 7.5 gives "7.500", while 12.125 falls through
    /// to SSmmmDot and gives "12.125".
    /// </summary>
    public static string SmmmDot(float time)
    {
        if (time == 0)
        {
            return "0.000";
        }

        intTime = (int)time;

        minutes = (intTime / 60);
        seconds = intTime % 60;

        fraction = time * 1000;
        fraction = fraction % 1000;

        // Tests for two-digit seconds by the length of their decimal string.
        if (seconds.ToString().Length > 1)
            return SSmmmDot(time);

        smmmDot[0] = (char)((seconds % 10) + 48);
        smmmDot[2] = (char)((ushort)(fraction / 100) + 48);
        smmmDot[3] = (char)((ushort)(fraction / 10) % 10 + 48);
        smmmDot[4] = (char)((ushort)(fraction % 10) + 48);

        return new string(smmmDot);
    }
}
