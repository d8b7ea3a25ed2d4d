/*
 * Plain record for one leaderboard entry: player name, device id, score, avatar image id and rank.
 */
using UnityEngine;

public class RankInfo
{
	public string name;
	public string device_id;
	public int score;
	public int image_id;
	public int rank;
}
