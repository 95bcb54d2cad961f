/*
 * Checks form input strings as integers and returns an error message for the caller to show, with
 * an Assert helper that logs a failed condition at a chosen level. Each validator reports pass or
 * fail and fills in or returns an error string. The methods share no state and can be called in
 * any order.
 */
using System;

public class ValidateUtil
{
    public static bool ValidInt(string strVal, out int val,out string error, int min = Int32.MinValue, int max=Int32.MaxValue, bool required = false, string customMessage=null)
    {
        bool valid = true;
        val = 0;
        error = string.Empty;

        if (required && string.IsNullOrEmpty(strVal))
        {
            val = 0;
            valid = false;
            error = "This field is required";
        }

        if (valid)
        {
            valid=Int32.TryParse(strVal, out val) && val>=min && val<=max;
            if (!valid)
            {
                error = string.Format("must be an integer from {0} to {1} ",min,max);
            }
            else
            {
                error = null;
            }
        }

        // The custom message replaces whichever error was set, but only when validation failed.
        if(!valid && !string.IsNullOrEmpty(customMessage))
        {
            error = customMessage;
        }

        return valid;
    }

    public static bool ValidIntEqualOrLessthan(string strVal,out int val, out string error,int expr)
    {
        // When the number parses but is over the limit, val keeps the parsed value. When parsing
        // fails, val is 0.
        bool valid = Int32.TryParse(strVal, out val) && val <= expr;
        if (!valid)
        {
            error = string.Format("must be an integer equal or less than {0} ",expr);
        }
        else
        {
            error = null;
        }

        return valid;
    }

    public static bool ValidIntEqualOrMorethan(string strVal, out int val, out string error, int expr)
    {
        bool valid = Int32.TryParse(strVal, out val) && val >= expr;
        if (!valid)
        {
            error = string.Format("must be an integer equal or more than {0} ", expr);
        }
        else
        {
            error = null;
        }

        return valid;
    }

    /// <summary>
    /// Returns an empty string on success, not null as ValidInt does, so callers must check with
    /// IsNullOrEmpty.
    /// </summary>
    public static string ValidRequired(string val)
    {
        string error = string.Empty;
        if (string.IsNullOrEmpty(val))
        {
            error = "This field is required";
        }
        return error;
    }

    public static string ValidNumber(string val)
    {
        int result;
        string error = string.Empty;
        if (!Int32.TryParse(val, out result))
        {
            error = string.Format("Invalid number");
        }

        return error;
    }
    /// <summary>
    /// Level 1 logs an error, 2 a warning and 3 plain info. Any other level logs nothing. The test
    /// value is returned so the call can sit inside an if.
    /// </summary>
    public static bool Assert(bool expressionTest, string message, int level = 1)
    {
        if (!expressionTest)
        {
            switch (level)
            {
                case 1:
                    UnityEngine.Debug.LogError(message);
                    break;
                case 2:
                    UnityEngine.Debug.LogWarning(message);
                    break;
                case 3:
                    UnityEngine.Debug.Log(message);
                    break;
            }
        }
        return expressionTest;
    }


}
