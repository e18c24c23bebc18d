/// <summary>
/// Enums for game categories such as weapons, monsters, attributes and rewards. Most of them use
/// None = -1 to mean no value, and Quantity equals the number of real members; AttributeType, for
/// example, has ten members numbered 0 to 9 and Quantity = 10. DevicePerformanceLevel and
/// MoreGameState have no Quantity member and start at 0 instead.
/// </summary>
public enum AlgorithmType
{
    None = -1,
    multiply = 0,
    plus = 1,
    Quantity = 2,
}

public enum AttributeType
{
    None = -1,
    atk = 0,
    atk_distance = 1,
    atk_hz = 2,
    damage_range = 3,
    duration = 4,
    energy_get = 5,
    energy_recover = 6,
    game_gold_factor = 7,
    hp = 8,
    upgrade_discount = 9,
    Quantity = 10,
}

public enum DevicePerformanceLevel
{
    Auto = 0,
    Low = 1,
    Mid = 2,
    High = 3,
}

public enum FollowingTargetType
{
    None = -1,
    follower = 0,
    player = 1,
    Quantity = 2,
}

public enum LevelType
{
    None = -1,
    bonus = 0,
    normal = 1,
    Quantity = 2,
}

public enum MonsterType
{
    None = -1,
    bomber = 0,
    mopper = 1,
    slime = 2,
    sniper = 3,
    umbrella = 4,
    Quantity = 5,
}

public enum MoreGameState
{
    None = 0,
    Free = 1,
    Processing = 2,
    Completed = 3,
    Displaying = 4,
}

public enum PrimaryWeaponType
{
    None = -1,
    bubbles = 0,
    gatlin = 1,
    rifle = 2,
    scatter = 3,
    two_gun = 4,
    water_gun = 5,
    Quantity = 6,
}

public enum RecommendType
{
    None = -1,
    buy = 0,
    /// <summary>
    /// The lowercase none is a real member with the value 1 and is distinct from None, which is -1.
    /// </summary>
    none = 1,
    Quantity = 2,
}

public enum SecondaryWeaponType
{
    None = -1,
    bomb = 0,
    uav = 1,
    Quantity = 2,
}

public enum SightType
{
    None = -1,
    rectangle = 0,
    round = 1,
    Quantity = 2,
}

public enum SkillType
{
    None = -1,
    bombing = 0,
    falling = 1,
    trace = 2,
    Quantity = 3,
}

public enum SplatRewardType
{
    None = -1,
    coin = 0,
    energy = 1,
    gem = 2,
    hp = 3,
    Quantity = 4,
}
