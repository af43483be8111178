using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Shared helpers: logging, number and text formatting, the AES encoding of the HTTP "data" field
/// and the count-up of money texts.
/// </summary>
public static class App
{
    static readonly NumberFormatInfo moneyFormat = new NumberFormatInfo { NumberGroupSeparator = ".", NumberDecimalSeparator = "," };

    public static void Trace(object msg, DebugColor color = DebugColor.normal)
    {
        if (color == DebugColor.normal)
        {
            Debug.Log(msg);
            return;
        }
        Debug.Log("<color=" + (color == DebugColor.red ? "red" : "yellow") + ">" + msg + "</color>");
    }

    /// <summary>
    /// Dots between thousands: 100000 gives "100.000".
    /// </summary>
    public static string FormatMoney(long value)
    {
        return value.ToString("N0", moneyFormat);
    }

    public static string FormatMoney(float value)
    {
        return FormatMoney((long)Math.Round(value));
    }

    /// <summary>
    /// At least two digits: 5 gives "05".
    /// </summary>
    public static string FormatNumberWithZero(long value)
    {
        return value.ToString("00");
    }

    /// <summary>
    /// Drops the backslashes of escaped text, e.g. "03\/04\/2019" gives "03/04/2019".
    /// </summary>
    public static string FormatStringWihtSlash(string text)
    {
        return text.Replace("\\", string.Empty);
    }

    /// <summary>
    /// AES (CBC, PKCS7) of the UTF-8 text, as base64.
    /// </summary>
    public static string EncryptString(string text, byte[] key, byte[] iv)
    {
        using (Aes aes = Aes.Create())
        using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
        {
            byte[] plain = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
        }
    }

    public static string DecryptString(string base64, byte[] key, byte[] iv)
    {
        using (Aes aes = Aes.Create())
        using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
        {
            byte[] cipher = Convert.FromBase64String(base64);
            return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
        }
    }

    /// <summary>
    /// Coroutine: after delay, counts the text from one amount to another in FormatMoney form over
    /// time seconds, pops it from scale back to its size, then calls done.
    /// </summary>
    public static IEnumerator TweenNum(this TextMeshProUGUI txt, long from, long to, float time = 1f, float scale = 1f, float delay = 0f, Action done = null)
    {
        if (delay > 0) yield return new WaitForSeconds(delay);

        float elapsed = 0;
        while (elapsed < time)
        {
            txt.text = FormatMoney(from + (long)((to - from) * (double)(elapsed / time)));
            yield return null;
            elapsed += Time.deltaTime;
        }
        txt.text = FormatMoney(to);
        if (scale != 1f)
        {
            txt.transform.localScale = scale * Vector3.one;
            txt.transform.DOScale(1f, 0.25f);
        }

        if (done != null) done();
    }
}
