/*
 * Plain config record holding ids, spacing and position numbers, and text.
 */
using UnityEngine;

public class ConfigAboutData : ConfigBase {
	public int id;
	public int platform;
	public int Xspacing;
	public int Yspacing;
	public string content;
	public int initY;

	public ConfigAboutData ()
	{}
}
