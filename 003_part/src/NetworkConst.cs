/*
 * Keeps client-side network and login state in one lazily created NetworkConst instance. It holds
 * a list of pending team-member assignments, converts item UIDs to database indexes, and tracks
 * role-creation and logout flags. SetState writes both role flags under a static mutex and then
 * raises the checked-create-role event.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// Records one pending team-slot assignment; the values are set only in the constructor and are
/// read-only afterwards.
/// </summary>
public class WaitForSetTeamMemberInfo
{
    int iTeamIdx;
    short sSetSlot;
    int iPetIdx;

    public WaitForSetTeamMemberInfo(int iSetTeamIdx_, short sSetSlot_, int iSetPetIdx_)
    {
        iTeamIdx = iSetTeamIdx_;
        sSetSlot = sSetSlot_;
        iPetIdx = iSetPetIdx_;
    }

    public int iSET_TEAM_IDX { get { return iTeamIdx; } }
    public short sSET_SLOT { get { return sSetSlot; } }
    public int iSET_PET_IDX { get { return iPetIdx; } }
}


public class NetworkConst
{
    // 装备增加属性索引
    public enum eEquipValueType
    {
        // 战斗力计算属性
        eEquip_Function_Atk,
        eEquip_Function_Def,
        eEquip_Function_MaxHp,
        eEquip_Function_Cure,
        eEquip_Function_Cri,
        eEquip_Function_Uncri,
        // AIObject单位属性
        eEquip_AIObject_Atk,
        eEquip_AIObject_Cure,
        eEquip_Buff_Life,
        // 一些其他属性
        eEquip_Luck,                // 幸运值
        eEquip_Money,               // 金钱提高
        eEquip_Control              // 抗控制
    };

    public enum eBuyBackpackType
    {
        eItemBackpack = 0,      // 道具
        ePetBackpack,           // 宠物
        eFriendBackpack,        // 好友
        eEquipmentBackpack      // 装备
    }

    public enum eSellItemType
    {
        eItem = 0,              // 道具
        ePet,                   // 宠物
        eEquip                  // 装备
    }

    private static NetworkConst instance = null;

    public static NetworkConst Instance
    {
        get
        {
            // The instance is created on first access, and every later call returns that same
            // object.
            if (instance == null)
            {
                instance = new NetworkConst();
                return instance;
            }
            return instance;
        }
    }

    public List<WaitForSetTeamMemberInfo> lstWaitForSetTeamMembers= new List<WaitForSetTeamMemberInfo>();

    public int ConvertUIDToItemDBIDX(ulong ulItemUID_)
    {
        // Keeps only the bits above bit 30, so (5 << 31) | 7 gives 5; Convert.ToInt32 throws
        // OverflowException once the UID reaches 2^62.
        int iDBItemIDX = Convert.ToInt32(ulItemUID_ >> 31);
        return iDBItemIDX;
    }

    public bool bHasCheckedCreateRole = false;	//检查是否创建过新角色
    public bool bIsCreatedRole = false;			// 是否创建了

    public bool bToDoLogOut = false;         //登出游戏

    /// <summary>
    /// Static, so this one mutex is shared by every caller of SetState.
    /// </summary>
    static System.Threading.Mutex mut = new System.Threading.Mutex();

    public void SetState(bool HasCheckedCreateRole,bool IsCreatedRole)
    {
        mut.WaitOne();
        bIsCreatedRole = IsCreatedRole;
        bHasCheckedCreateRole = HasCheckedCreateRole;
        mut.ReleaseMutex();
        // Raised after the mutex is released, so handlers see both flags already written.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Checked_Create_Role, new object[0]);
    }
}
