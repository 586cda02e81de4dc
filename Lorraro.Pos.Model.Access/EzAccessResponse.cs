/*
 * Serializable reply that pairs a boolean Result flag with a CardNo string.
 */
using System;

namespace Lorraro.Pos.Model.Access
{
    [Serializable]
    public class EzAccessResponse
    {
        public bool Result { get; set; }
        public string CardNo { get; set; }
    }
}
