/*
 * Defines serializable data shapes for a game's shot chart. A ShotChart carries a home and an away
 * team. Each team lists its players, its free throws by quarter and its shots. Counts and totals
 * are kept as strings, and only shot X and Y are numeric. The home and away classes have identical
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AwayTeam
{
    public string TriCode;
    public string Id;
    public string Name;
    public string Mascot;
    public string FullName;
    public string TwoPoint;
    public string ThreePoint;
    public string FreeThrows;
    public List<Player> Players;
    public List<FreeThrowsByQuarter> TeamFreeThrowsByQuarter;
    public List<Shot> Shots;
}


[System.Serializable]
public class FreeThrowsByQuarter
{
    /// <summary>
    /// The constructor creates qtr, so a new instance starts with an empty list rather than null.
    /// </summary>
    public List<Quarter> qtr;

    public FreeThrowsByQuarter()
    {
        this.qtr = new List<Quarter>();
    }

}

[System.Serializable]
public class HomeTeam
{
    public string TriCode;
    public string Id;
    public string Name;
    public string Mascot;
    public string FullName;
    public string TwoPoint;
    public string ThreePoint;
    public string FreeThrows;
    public List<Player> Players;
    public List<FreeThrowsByQuarter> TeamFreeThrowsByQuarter;
    public List<Shot> Shots;
}

[System.Serializable]
public class Player
{
    public string Id;
    public string Name;
    public string Number;
    public string ImageURl;
    public string TeamName;
    public string TeamColor;
}

[System.Serializable]
public class Shot
{
    public string Id;
    public string PlayerId;
    public string Period;
    /// <summary>
    /// X and Y are the only float fields in these shapes.
    /// </summary>
    public float X;
    public float Y;
    public string Description;
    public string Clock;
    /// <summary>
    /// Each shot carries its own Prize string.
    /// </summary>
    public string Prize;
}

[System.Serializable]
public class Quarter
{
    public string Made;
    public string Attempted;
}

[System.Serializable]
public class ShotChart
{
    public int Id;
    /// <summary>
    /// A single character rather than a string.
    /// </summary>
    public char ClientTeam;
    public string HasOT;
    public AwayTeam awayTeam;
    public HomeTeam homeTeam;

}
