/*
 * Holds one row that pairs a key with an integer gold cost.
 */
using UnityEngine;


public partial class TalentLotteryTimesTemplate
{
    public string key;
    public int goldCost;
}
