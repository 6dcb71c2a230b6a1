// Benchmarking Utility
// Aim: Add "Benchmark.Begin("My Test");" somewhere, call Benchmark.End("My Test") after it.
// The benchmarker will then tell you how much time passed between the two calls

using System;
using System.Collections;
using UnityEngine;

public class Benchmark : MonoBehaviour
{
    // This script must only be used once in your application.
    // Hence single instance stuff ... this way it can be accessed directly by 
    // profiled code parts.
    public static Benchmark main;

    private float precisionMultiplier;

    // How often should the benchmarker update the output?
    public float calculationInterval = 2.0f;
    private float nextCalculation = 2.0f;

    // How detailed should the output be (0.01 == 2 decimal places)
    public int outputDecimalPlaces = 2;

    public void Awake()
    {
        main = this;
        // With 2 decimal places the multiplier is 100, so 12.3456 ms prints as 12.35.
        precisionMultiplier = Mathf.Pow(10, outputDecimalPlaces);
    }

    private static Hashtable timers = new Hashtable(); // track active timers here
    private static Hashtable results = new Hashtable(); // keep the results of the timers

    public static void Begin(object key)
    {
        // Begin and End require an Awake to have run first, otherwise main is null.
        if (main.enabled)
        {
            timers[key] = Time.realtimeSinceStartup;
        }
    }

    public static void End(string key)
    {
        if (main.enabled)
        {
            ArrayList resultList = (ArrayList)results[key];
            if (resultList == null)
            {
                resultList = new ArrayList(20);
                results[key] = resultList;
            }
			// An End without a matching Begin records nothing; a stale start time from an earlier
			// Begin is reused if Begin was not called again.
			object maybeStartTime = timers[key];
            if (maybeStartTime != null) { resultList.Add(Time.realtimeSinceStartup - (float)maybeStartTime); }
        }
    }

    // Output the results every calculationInterval seconds.
    public void LateUpdate()
    {
        if (Time.realtimeSinceStartup > nextCalculation)
        {
            float measurementBeginTime = Time.realtimeSinceStartup;
            Debug.Log("=== Benchmark Output ===");
            foreach (string key in results.Keys)
            {
                var resultList = (ArrayList)results[key];
                if (resultList.Count > 0)
                {
                    float min = Single.PositiveInfinity;
                    // Starting max at 0 is enough because durations are never negative.
                    float max = 0f;
                    float sum = 0f;
                    foreach (float res in resultList)
                    {
                        sum += res;
                        if (res < min) { min = res; }
                        if (res > max) { max = res; }
                    }
                    // Times are stored in seconds and printed in milliseconds.
                    Debug.Log("=== " + key + "> min: " + FormatFloat(min * 1000) + "   max: " + FormatFloat(max * 1000) + "   avg: " + FormatFloat((sum / resultList.Count) * 1000));
                    // Each interval reports only the samples taken since the last output.
                    resultList.Clear();
                }
            }
            Debug.Log("=== Output Time: " + FormatFloat((Time.realtimeSinceStartup - measurementBeginTime) * 1000));
            Debug.Log("=== === === === ===");

            // Adding the interval instead of resetting from now keeps output on a fixed schedule;
            // after a long stall several outputs can fire on consecutive frames.
            nextCalculation += calculationInterval;
        }
    }

    private float FormatFloat(float num)
    {
        return Mathf.Round(num * precisionMultiplier) / precisionMultiplier;
    }
}
