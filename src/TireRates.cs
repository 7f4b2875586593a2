/*
 * Maps physics layers to tire and suspension settings. The static Rates property uses the instance
 * registered in Awake, or spawns the TireRates resource prefab if there is none. It then builds a
 * 32-slot array indexed by layer and caches it. Layers without an entry get defaultRate.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TireRates : MonoBehaviour
{
    [System.Serializable]
    public class TireRateData
    {
        public int layer;
        public float tireDamper;
        public float suspensionSpring;
        public float suspensionBumpRate;
        public float suspensionReboundRate;
        public float maxCompression;
        public float maxCompressionTime;
    }

    public TireRateData version114Rate;
    public TireRateData defaultRate;
    public TireRateData[] rates;

    TireRateData[] cachedRates = null;

    private static TireRates instance = null;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // Runs in edit mode too. When version114Rate is null it gets preset spring, bump, rebound
        // and damper values, and its other fields stay 0.
        if (version114Rate == null)
        {
            version114Rate = new TireRateData();
            version114Rate.suspensionBumpRate = 6000;
            version114Rate.suspensionReboundRate = 12000;
            version114Rate.suspensionSpring = 60000;
            version114Rate.tireDamper = 500;
        }
    }

    public static TireRateData[] Rates
    {
        get
        {
            if (instance == null)
            {
                instance = ((GameObject)Instantiate(Resources.Load("TireRates"))).GetComponent<TireRates>();
            }

            // Built once per instance, so later edits to rates are not picked up by this getter.
            if (instance.cachedRates == null)
            {
                if (instance == null)
                {
                    throw new System.Exception("TireRates game object is not in the game scene");
                }

                TireRateData[] rates = new TireRateData[32];

                for (int i = 0; i < instance.rates.Length; ++i)
                {
                    if (instance.rates[i] != null)
                    {
                        // Each entry's layer must be between 0 and 31; when two entries share a
                        // layer, the later one wins.
                        rates[instance.rates[i].layer] = instance.rates[i];
                    }
                }

                for (int i = 0; i < 32; ++i)
                {
                    if (rates[i] == null)
                    {
                        rates[i] = instance.defaultRate;
                    }
                }

                instance.cachedRates = rates;

                return rates;
            }
            else
            {
                return instance.cachedRates;
            }
        }
    }
}
