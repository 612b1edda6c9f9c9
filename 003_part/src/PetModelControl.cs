/*
 * Shows a 3D model of the pet selected in ProcessingInfo while the info panel is enabled. OnEnable
 * works out the pet ID and asks PetModelMgr to load the model asynchronously, tagging the request
 * with a static serial number. PrefabLoadCompleted builds the model only if that serial is still
 * the latest one. OnDisable and OnDestroy destroy the model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PetModelControl : MonoBehaviour
{
    private GameObject AvatarPet;                                           // 更換不同寵物的物件

    /// <summary>
    /// Static, so every instance shares it; each OnEnable increments it, and callbacks carrying an
    /// older number are dropped.
    /// </summary>
    private static int SerialNum = 0;
    void OnDestroy()
    {
        GameObject.DestroyImmediate(AvatarPet);
    }

    // Info面板開啟時執行
    void OnEnable()
    {
        int PetID;
        // When Introducing is set, PetUID already holds a pet ID. A positive PetUID is an owned
        // pet's key in PetDict. Any other value maps to a friend slot by -PetUID - 1, so -1 gives
        // slot 0 and -3 gives slot 2.
        if (ProcessingInfo.instance.Introducing)
        {
            PetID = ProcessingInfo.instance.PetUID;
        }
        else if (ProcessingInfo.instance.PetUID > 0)
        {
            PetID = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID].ID;
        }
        else
        {
            PetID = PetTeamManager.instance.FriendPetDataList[-ProcessingInfo.instance.PetUID - 1].ID;
        }
        string strAssetPath = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Model", PetID);

        Singleton<PetModelMgr>.instance().getPetPrefab(
            new List<string> { strAssetPath },
            new List<int> { PetID, ++SerialNum },
            PrefabLoadCompleted);
    }

    // Info面板關閉時執行
    void OnDisable()
    {
        GameObject.DestroyImmediate(AvatarPet);
        AvatarPet = null;
    }
    private void PrefabLoadCompleted(Dictionary<string, UnityEngine.Object> PetDataMap, object userState)
    {
        List<int> States = (List<int>)userState;
        // A later OnEnable has started another load, so this older result is discarded.
        if (States[1] != SerialNum)
        {
            return;
        }
        // The panel may have been destroyed while the load was pending; nothing is built then.
        if (this == null)
        {
            return;
        }

        int PetID = Convert.ToInt32(States[0]);
        string strAssetPath = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Model", PetID);

        float CamMinRange = EntityManager.Instance.PetTable.ReadField_AsFloat("Pet_Cam_Body", PetID);
        int CamRotation = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Cam_Rotation", PetID);

        AvatarPet = Instantiate(PetDataMap[strAssetPath]) as GameObject;
        // The rigidbody and box collider are removed, leaving a model used only for display.
        AvatarPet.rigidbody.constraints = RigidbodyConstraints.None;
        Destroy(AvatarPet.rigidbody);
        Destroy(AvatarPet.GetComponent<BoxCollider>());
        AvatarPet.name = "PetModel";
        // The model turns around the world origin by the table's Pet_Cam_Rotation minus 90
        // degrees, so 180 gives 90, and is scaled evenly on all three axes by Pet_Cam_Body.
        AvatarPet.transform.RotateAround(Vector3.zero, Vector3.up, CamRotation - 90);
        AvatarPet.transform.localScale = new Vector3(CamMinRange, CamMinRange, CamMinRange);
        AvatarPet.transform.localPosition = new Vector3(-0.8f, 0.06f, -1f);

        // Child trigger objects and the Bip01 sphere collider are removed too, if they exist.
        Transform TriggerObj = AvatarPet.transform.FindChild("TriggerObj");
        if (TriggerObj != null)
        {
            Destroy(TriggerObj.gameObject);
        }

        Transform Bip01 = AvatarPet.transform.FindChild("Bip01");
        if (Bip01 != null)
        {
            Destroy(Bip01.GetComponent<SphereCollider>());
        }

        // 處理「PetModelMgr取得模型後回傳時，當時的PetModelControl可能已經消失」的Exception
        // <OnEnable-取得寵物(1)>取得模型等待回傳中－執行取消<OnDisable-GameObject.DestroyImmediate(AvatarPet)＆其他宣告為null的部分>－回傳完取得模型執行本段
        // 處理方式：模型回傳後進入本段，發現當時Object已消失，將正在建立中的模型Destroy掉
        if (!(gameObject.activeSelf && gameObject.activeInHierarchy))
        {
            // Situation 1 : activeSelf=false
            // Situation 2 : activeInHierarchy=false
            GameObject.DestroyImmediate(AvatarPet);
            AvatarPet = null;
            return;
        }
    }
}
