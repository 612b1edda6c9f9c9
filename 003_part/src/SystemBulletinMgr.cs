/*
 * Shows the GM bulletin from PlayerInfo whenever the object is enabled, and resizes the parent's
 * collider to the message's line count.
 */
using UnityEngine;

public class SystemBulletinMgr : MonoBehaviour {
	public GameObject GM_Message;
	public GameObject GM_Message_Parent;

	UILabel m_GM_MessageLabel;
	BoxCollider m_LabelCollider;

	void Awake () {
		m_GM_MessageLabel = GM_Message.GetComponent<UILabel>();
		m_LabelCollider = GM_Message_Parent.GetComponent<BoxCollider>();
	}
	void Update () {

	}

	void OnEnable()
	{
		SetGMMessage(Singleton<PlayerInfo>.instance().GetGM_Message());
	}

	void SetGMMessage(string strMsg_)
	{
		if(m_GM_MessageLabel == null)
		{
			return;
		}

		m_GM_MessageLabel.text = "\n" + strMsg_;

		// Counts lines from both literal backslash-n sequences and real newlines; one backslash-n
		// and no newline give 2 + 1 = 3, so the center y is -30 and the height 150.
		int iStringLine = strMsg_.Split(new string[] { "\\n" }, System.StringSplitOptions.None).GetLength(0) + strMsg_.Split('\n').GetLength(0);
		m_LabelCollider.center = new Vector3(m_LabelCollider.center.x, - iStringLine * 10, m_LabelCollider.center.z);
		m_LabelCollider.size = new Vector3(m_LabelCollider.size.x, iStringLine * 50, m_LabelCollider.size.z);
	}

	void OnDestroy()
	{
		GM_Message = null;
		m_GM_MessageLabel = null;
		GM_Message_Parent = null;
		m_LabelCollider = null;
	}
}
