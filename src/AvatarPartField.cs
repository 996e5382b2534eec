/*
 * Attachment field for an avatar part, whose GetPoint returns the numeric value of its part enum.
 */
using UnityEngine;

[AddComponentMenu("Field/Avatar Part Field")]
public class AvatarPartField : AttachmentField {
	
	public PlayerPart	part	= 0;
	public string		name	= null;
	public int			price	= 0;
	public Gender		sex		= Gender.Male;
	public bool			whole	= false;
	public bool			sell	= true;
	
	public override int GetPoint() {
		return (int)part;
	}
}
