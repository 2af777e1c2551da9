/*
 * Serializable inspector container holding one AudioEvent per music slot, grouped under headers;
 * MusicManager.Start reads each field and registers it under the matching MusicTrackType.
 */
using System;
using UnityEngine;

[Serializable]
public class MusicList
{
	[Header("MAIN THEMES")]
	public AudioEvent Main0;
	public AudioEvent Main1;
	public AudioEvent Main2;

	[Header("OTHER THEMES")]
	public AudioEvent Button;
	public AudioEvent ButtonPost;
	public AudioEvent Wheel;
	public AudioEvent WheelPost;

	[Header("SPACE BASE")]
	public AudioEvent SpaceBaseNoFriends;
	public AudioEvent SpaceBaseNoFriendsInstrumental;
	public AudioEvent SpaceBaseHaveFriends;
	public AudioEvent SpaceBaseHaveFriendsInstrumental;

	[Header("Incidents Theme")]
	public AudioEvent XMasElvesSong;
	public AudioEvent SpiderIncident;
	public AudioEvent FireIncident;
	public AudioEvent JungleIncident;
	public AudioEvent ZombieIncident;
	public AudioEvent FireWorksIncident;
}
