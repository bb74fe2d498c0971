using Klak.Wiring;
using System;
using System.Globalization;
using UnityEngine;

namespace Fentalia
{
    /// <summary>
    /// Controler of "StringToString with4 Floats"
    /// </summary>
    [AddComponentMenu("Klak/Wiring/Kensho/String To String 4 Floats")]
    public class StringToString4Floats : NodeBase
    {
        private FloatEvent[] _floats;

        [SerializeField] private char _separators = '/';

        [Space]
        [SerializeField, Outlet] private StringEvent _string = new StringEvent();
        [SerializeField, Outlet] private FloatEvent _float1 = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _float2 = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _float3 = new FloatEvent();
        [SerializeField, Outlet] private FloatEvent _float4 = new FloatEvent();
        
        [Inlet]
        public string Input
        {
            set
            {
                var token = value.Split(new[] { _separators }, 5);

                if (token.Length > 0)
                {
                    _string.Invoke(token[0]);

                    for (int i = 1; i < token.Length; i++)
                    {
                        if (string.IsNullOrEmpty(token[i])) continue;

                        float number;
                        if (float.TryParse(token[i], NumberStyles.AllowExponent | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                        {
                            _floats[i - 1].Invoke(number);
                        }
                        else
                        {
#if UNITY_EDITOR
                            throw new Exception("Invalid CveString parsing in StringToString4Floats");
#endif
                        }
                    }
                }

            }
        }

        private void Awake()
        {
            _floats = new FloatEvent[] { _float1, _float2, _float3, _float4 };
        }

    }
}
