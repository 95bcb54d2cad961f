/*
 * Reads one local push schedule row: the title and text keys as raw text, an interval, and a
 * timing type.
 */
using System;
using UnityEngine;

public class LocalPushEntry
{
	public readonly int Id;
	public readonly string TitleId;
	public readonly string TextId;
	public readonly int Interval;
	public readonly TimingType Type;
	
	public LocalPushEntry(DataEntry e)
	{
		this.Id 				= e.getNumber("PushScheduleId");
		this.TitleId 			= e.getText("Title");
		this.TextId 			= e.getText("Text");
		this.Interval			= e.getNumber("Interval");
		this.Type				= (TimingType)e.getNumber("Type");
	}
	
	
	public enum TimingType
	{
		AfterLogin = 1,		// ログイン後
		/// <summary>
		/// Takes the next value, 2.
		/// </summary>
		AfterInstall	,	// インストール後
	}
}
