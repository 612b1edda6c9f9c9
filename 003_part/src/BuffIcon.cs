/*
 * Shows buff icons above an entity: each buff ID is looked up in the "Buff" table, and the icon
 * either goes to the player avatar or into a small, fixed set of sprite slots owned by this
 * component. Awake loads the table, and Start then creates the slot sprites disabled and parented
 * to this object. An enabled sprite marks a slot as in use. Adding fills the first free slot, or
 * shifts every slot left when all are full. Removing clears a slot and slides later icons forward.
 * After these changes, the slots' z positions are respaced for two or three icons.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One slot: the sprite plus the buff it shows. BuffID and BuffUID keep their old values after the
/// sprite is disabled, so read them only while the sprite is enabled.
/// </summary>
public class BuffIconData
{
	public UISprite BuffIcon;
	public int BuffUID;
	public int BuffID;
}

public class BuffIcon : MonoBehaviour
{
	StaticTable BuffTable;
	List<BuffIconData> BuffIconDataList = new List<BuffIconData>();
	[System.NonSerializedAttribute()]
	public int BiffMaxCount = 3;
	/// <summary>
	/// A BuffID of 0 or an empty "Buff_Pic" entry adds nothing. A "Buff_Picset" of 1 sends the icon
	/// to the player avatar, and any other value puts it in this object's slots.
	/// </summary>
	public void AddBuffIcon (int BuffUID, int BuffID)
	{
		if (BuffID == 0) {
			return;
		}
		string Sprite = BuffTable.ReadField_AsString ("Buff_Pic", BuffID);
		if (Sprite == string.Empty) {
			return;
		}
		int PicSet = BuffTable.ReadField_AsInt ("Buff_Picset", BuffID);
		if (PicSet == 1) {
			PlayerAvatarObj.instance.addBuffIconToPlayer(BuffUID,BuffID);
		}
		else {
			addBuffIconToPet(BuffUID,BuffID);
		}
	}
	/// <summary>
	/// Scans for the first disabled slot and fills it. On a match, count equals that slot's index
	/// plus one; for example, with slot 0 busy and slot 1 free, count is 2 and two icons get
	/// spaced.
	/// </summary>
	void addBuffIconToPet(int BuffUID, int BuffID){
		string Sprite = string.Empty;
		Sprite = BuffTable.ReadField_AsString ("Buff_Pic", BuffID);
		int count = 0;
		bool isFind = false;
		for (int i=0; i<BuffIconDataList.Count; i++) {
			if (!BuffIconDataList[i].BuffIcon.enabled) {
				BuffIconDataList[i].BuffIcon.spriteName = Sprite;
				BuffIconDataList[i].BuffIcon.enabled = true;
				BuffIconDataList[i].BuffID = BuffID;
				BuffIconDataList[i].BuffUID = BuffUID;
				count++;
				isFind = true;
				break;
			}
			count++;
		}	
		
		if (isFind) {
			rangeBuffIconPos(count);
		} else {
			//FIFO
			for (int i=0; i<BuffIconDataList.Count; i++) {
				if (i == BuffIconDataList.Count - 1) {
					break;
				}
				BuffIconDataList[i].BuffIcon.spriteName = BuffIconDataList[i + 1].BuffIcon.spriteName;
				BuffIconDataList[i].BuffID = BuffIconDataList[i + 1].BuffID;
				BuffIconDataList[i].BuffUID = BuffIconDataList[i + 1].BuffUID;
			}
			BuffIconDataList[BuffIconDataList.Count - 1].BuffIcon.spriteName = Sprite;
			BuffIconDataList[BuffIconDataList.Count - 1].BuffID = BuffID;
			BuffIconDataList[BuffIconDataList.Count - 1].BuffUID = BuffUID;
		}
	}
	public void DelBuffIcon(int BuffUID, int BuffID)
	{
		string Sprite = BuffTable.ReadField_AsString ("Buff_Pic", BuffID);
		if (Sprite == string.Empty) {
			return;
		}
		int PicSet = BuffTable.ReadField_AsInt ("Buff_Picset", BuffID);
		if (PicSet == 1) {
			PlayerAvatarObj.instance.delBuffIconToPlayer(BuffUID, BuffID);
		}
		else {
			DelBuffIconToPet(BuffUID,BuffID);
		}
	}
	/// <summary>
	/// Disables every slot whose UID matches, then slides later enabled slots down by one. For
	/// example, with slots A,B,C and A removed, the slots become B,C and an empty third slot. The
	/// counter then sees 2 enabled slots.
	/// </summary>
	void DelBuffIconToPet(int BuffUID, int BuffID)
	{
		int count = 0;
		for (int i=0; i<BuffIconDataList.Count; i++) {
			if (BuffIconDataList[i].BuffUID == BuffUID) {
				BuffIconDataList[i].BuffIcon.enabled = false;
				if ( i == 0) {
					if (BuffIconDataList[1].BuffIcon.enabled) {
						BuffIconDataList[0].BuffIcon.spriteName = BuffIconDataList[1].BuffIcon.spriteName;
						BuffIconDataList[0].BuffID = BuffIconDataList[1].BuffID;
						BuffIconDataList[0].BuffUID = BuffIconDataList[1].BuffUID;
						BuffIconDataList[0].BuffIcon.enabled = true;
						BuffIconDataList[1].BuffIcon.enabled = false;
					}
					
					if (BuffIconDataList[2].BuffIcon.enabled) {
						BuffIconDataList[1].BuffIcon.spriteName = BuffIconDataList[2].BuffIcon.spriteName;
						BuffIconDataList[1].BuffID = BuffIconDataList[2].BuffID;
						BuffIconDataList[1].BuffUID = BuffIconDataList[2].BuffUID;
						BuffIconDataList[1].BuffIcon.enabled = true;
						BuffIconDataList[2].BuffIcon.enabled = false;
					}
				}
				else if ( i == 1){
					if(BuffIconDataList[2].BuffIcon.enabled) {
						BuffIconDataList[1].BuffIcon.spriteName = BuffIconDataList[2].BuffIcon.spriteName;
						BuffIconDataList[1].BuffID = BuffIconDataList[2].BuffID;
						BuffIconDataList[1].BuffUID = BuffIconDataList[2].BuffUID;
						BuffIconDataList[1].BuffIcon.enabled = true;
						BuffIconDataList[2].BuffIcon.enabled = false;
					}
					
				}
			}
			
			// Counted after any shift at this index, so the total is the number of enabled slots
			// once compaction is done.
			if(BuffIconDataList[i].BuffIcon.enabled)
			{
				count++;	
			}
		}
		rangeBuffIconPos(count);
	}
	/// <summary>
	/// Only counts of 2 and 3 move anything: z goes to -0.5/0.5 or to -1/0/1. Later slots copy slot
	/// 0's x and y. With any other count, positions stay as they are.
	/// </summary>
	void rangeBuffIconPos(int BuffIconCount)
	{
		if(BuffIconCount == 2)
		{
			BuffIconDataList[0].BuffIcon.transform.localPosition = new Vector3(BuffIconDataList[0].BuffIcon.transform.localPosition.x,BuffIconDataList[0].BuffIcon.transform.localPosition.y,-0.5f);
			BuffIconDataList[1].BuffIcon.transform.localPosition = new Vector3(BuffIconDataList[0].BuffIcon.transform.localPosition.x,BuffIconDataList[0].BuffIcon.transform.localPosition.y,0.5f);
		}
		else if(BuffIconCount == 3)
		{
			BuffIconDataList[0].BuffIcon.transform.localPosition = new Vector3(BuffIconDataList[0].BuffIcon.transform.localPosition.x,BuffIconDataList[0].BuffIcon.transform.localPosition.y, -1 );
			BuffIconDataList[1].BuffIcon.transform.localPosition = new Vector3(BuffIconDataList[0].BuffIcon.transform.localPosition.x,BuffIconDataList[0].BuffIcon.transform.localPosition.y, 0 );
			BuffIconDataList[2].BuffIcon.transform.localPosition = new Vector3(BuffIconDataList[0].BuffIcon.transform.localPosition.x,BuffIconDataList[0].BuffIcon.transform.localPosition.y, 1 );
		}
	}
	/// <summary>
	/// Places the sprite ObjLen + ScaleY above the target's pivot, where ObjLen is the collider
	/// height (or 0 without a collider). It then turns the sprite 90° about world up and parents it
	/// to the target.
	/// </summary>
	void playBuffIcon (GameObject TargetObj,UISprite TmpUI, float ScaleY)
	{
		float ObjLen = 0;
		if (TargetObj.collider != null ) {
			ObjLen = TargetObj.collider.bounds.size.y;
		}
		
		Vector3 tempPos = new Vector3(TargetObj.transform.position.x, TargetObj.transform.position.y + ObjLen + ScaleY, TargetObj.transform.position.z);
		TmpUI.transform.position = tempPos;
		TmpUI.transform.forward = Quaternion.AngleAxis(90f, Vector3.up) * TmpUI.transform.forward;
		TmpUI.transform.parent = TargetObj.transform;
		// Sets the inverse of this object's scale; for example, a parent scale of 2 gives 0.5.
		// This cancels the parent's scale when the target is this object, as it is in Start.
		TmpUI.transform.localScale = new Vector3(1 / gameObject.transform.localScale.x, 1 / gameObject.transform.localScale.y, 1 / gameObject.transform.localScale.z);
	}
	void OnDestroy()
	{
		BuffIconDataList.Clear ();
		BuffIconDataList = null;
		BuffTable = null;
	}
	void Start () {
		for(int i = 0 ;i < BiffMaxCount; i++)
		{
			UISprite UISprite = NGUITools.AddWidget<UISprite>(this.gameObject);
            UISprite.atlas = TempoControl.m_instance.BuffAtlas;
            UISprite.spriteName = "Buff_Defense";
            playBuffIcon (this.gameObject, UISprite, 1.75f);
            UISprite.enabled = false;
            BuffIconData tmpBuffIconData = new BuffIconData();
            tmpBuffIconData.BuffIcon = UISprite;
			BuffIconDataList.Add(tmpBuffIconData);
		}
		// Player-tagged objects go to layer 8, and all other tags go to layer 9.
		if (this.gameObject.tag == "Player") {
			this.gameObject.layer = 8;
		} else {
			this.gameObject.layer = 9;
		}
	}
	void Awake()
	{
		// Loaded in Awake so the table exists before Start or any add or remove call reads it.
		BuffTable = new StaticTable ("Buff");
	}
	void Update () {
	}
}
