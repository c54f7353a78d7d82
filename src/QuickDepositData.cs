/*
 * Pairs a quick-amount toggle with the whole amount it stands for.
 */
using System;
using UnityEngine.UI;

namespace TorriVik.RummySport
{
    [Serializable]
    public class QuickDepositData
    {
        public Toggle QuickToggle;
        public int ToggleValue;
    }
}
