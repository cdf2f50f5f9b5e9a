/// <summary>
/// The two players and the neutral side. The values are Rewired player ids and score player
/// numbers; P1 and P2 are the short names of the same two players.
/// </summary>
public enum PlayerType
{
    neutral = 0,
    player1 = 1,
    player2 = 2,
    P1 = player1,
    P2 = player2
}

public enum UnitType
{
    NoType,
    Brawler,
    Raider,
    Streamer,
    Broadcaster,
    Grenadier,
    Sapper,
    Tank,
    Juggernaut
}

public enum SkillType
{
    noType,
    physical,
    propaganda,
    support
}

public enum AreaType
{
    movement,
    passiveSkill,
    dynamicSkill,
    warstream
}

public enum AreaShape
{
    square,
    line,
    cone,
    star,
    single
}

/// <summary>
/// A square or star area keeps the default, free; line and cone builders set pivot.
/// </summary>
public enum AreaMovement
{
    free,
    pivot
}

public enum TargetType
{
    enemies,
    allies,
    all,
    allexceptself,
    enemyWarstreamers
}

public enum Orientation
{
    north,
    east,
    south,
    west,
    none
}

public enum TerrainType
{
    noType,
    grass,
    water,
    shallowWater,
    mud,
    dirt,
    sand,
    rock,
    road,
    forest,
    mountain,
    bridge,
    obstacle
}

public enum GameMode
{
    Orthogonal,
    Isometric
}

public enum ScoreType
{
    Propaganda,
    Warfare
}
