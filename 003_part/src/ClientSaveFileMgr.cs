/*
 * Singleton type with a private constructor and no members.
 */
using UnityEngine;

public class ClientSaveFileMgr : Singleton<ClientSaveFileMgr>
{
  private ClientSaveFileMgr()
  {

  }


}
