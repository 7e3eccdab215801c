/*
 * Holds an id paired with an nba_id, both integers.
 */
using UnityEngine;
public class GameId
{
    public int id { get; set; }
    public int nba_id { get; set; }
}
