/*
 * Holds one notification's type code, title, icon and portrait sprites, subtitle and description,
 * all set by the constructor.
 */
using UnityEngine; 

public class NotificationData
{
	public const int TYPE_ERROR = 0;
	public const int TYPE_DEFAULT = 1;
	public const int TYPE_REWARD = 2;
	public const int TYPE_PERK = 3;
	public const int TYPE_NEW_UNIT_UNLOCKED = 4;
	public const int TYPE_NEW_STUFF_UNLOCKED = 5;
	public const int TYPE_NEW_TECH_UNLOCKED = 6;
	public const int TYPE_NEW_TROPHY_UNLOCKED = 7;
	public const int TYPE_HELP = 8;

	public int type;
	public string title;
	public Sprite icon;
	public Sprite portait;
	public string subtitle;
	public string description;

	/// <summary>
	/// Not set by the constructor, so it stays null until assigned afterward.
	/// </summary>
	public SurvivorData survivorData;

	public NotificationData (int type, string title, Sprite icon, Sprite portait, string subtitle, string description)
	{
		this.type = type;
		this.title = title;
		this.icon = icon;
		this.portait = portait;
		this.subtitle = subtitle;
		this.description = description;
	}
}
