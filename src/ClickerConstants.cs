/*
 * Holds sound cue names in ClickerSound and achievement id strings as constants in GPGSIds.
 */
using UnityEngine;

/// <summary>
/// No member has an explicit value, so each value follows declaration order from 0. Inserting or
/// reordering members shifts every later value wherever these are stored as integers.
/// </summary>
public enum ClickerSound
{
    selection,
    close,
    toggle,
    levelUpSmall,
    humanConvert,
    wheelBigWin,
    wheelSpin,
    critterKill,
    critterKillVox,
    buyUpgrade,
    buyBunker,
    storePurchase,
    nufPopup,
    celebration,
    roomUpgrade,
    redButtonCoverOpen,
    redButton,
    siren,
    alarm,
    nuke,
    tsunami,
    volcano,
    meteor,
    ufo,
    locusts,
    monkeyDoomsday,
    zombies,
    workshop,
    power,
    water,
    food,
    kitchen,
    science,
    training,
    housing,
    hobbies,
    fun,
    silverUpgrade,
    goldUpgrade,
    platinumUpgrade,
    robotApocalypse,
    droneExplode,
    droneFlying,
    dronePopup,
    wheelSpinCrazy,
    spaceBaseGatchaCreate,
    spaceBaseGatchaRocket,
    spaceBaseGatchaDuplicate,
    spaceBaseGoldCollect,
    silverTrophy,
    goldTrophy,
    platinumTrophy,
    piggyBankAddGold,
    piggyBankBuyAllAddGold,
    breakPiggy,
    xmasIncidentIntro,
    xmasExplosion,
    xmasDoomsDay,
    fireworksDoomsDay,
}

/// <summary>
/// The ids are const strings, so they can appear in switch cases and attribute arguments.
/// </summary>
public static class GPGSIds
{
    public const string achievement_share_seller = "ACHIEVEMENT_ID_SHARE_SELLER";
    public const string achievement_vegas = "ACHIEVEMENT_ID_VEGAS";
    public const string achievement_bingo_hall = "ACHIEVEMENT_ID_BINGO_HALL";
    public const string achievement_river_boat = "ACHIEVEMENT_ID_RIVER_BOAT";
    public const string achievement_garage = "ACHIEVEMENT_ID_GARAGE";
}
