/*
 * After SetSuperUIPos, the object eases down to a point near its X, pauses half a second, then
 * eases to the UI position and on arrival spawns an energy particle and adds super gas.
 */
using UnityEngine;
using System.Collections;

public class SuperEnergy : MonoBehaviour {

	bool DownFlag = true;
	Vector3 SuperUIPos;
	Vector3 DownPos;
	float speed = 2.5f;
	bool fly = false;
	bool GetGasFlag = false;
	float startTime;

    void Start()
    {
		
    }

    void Update()
    {
        if (fly)
        {
			if(DownFlag == true)
			{
				// The drop ends when within 0.5 units or 2 seconds after SetSuperUIPos.
				if((transform.position - DownPos).magnitude > 0.5f && (Time.time - startTime) < 2)
				{
					transform.position = Vector3.Lerp(transform.position,DownPos,Time.deltaTime * speed);
					// The ease slows as speed falls by elapsed time: about 1.5 after one second.
					speed -= Time.deltaTime;
				}
				else
				{
					DownFlag = false;
					speed = 2.5f;
					// Both phase flags are false during the half-second wait, so the object holds
					// still.
					StartCoroutine("StartGetGas");
				}
			}
			if(GetGasFlag == true)
			{
				
				// The 4-second limit counts from SetSuperUIPos, so it includes the drop and the
				// wait.
				if((transform.position - SuperUIPos).magnitude > 0.5f && (Time.time - startTime) < 4)
				{
					transform.position = Vector3.Lerp(transform.position, SuperUIPos, Time.deltaTime * 3);
				}
				else
				{
					fly = false;
					DownFlag = true;
					GetGasFlag = false;
	                SkillMgr.instance.SetParticle("P_stg_EnergyPoint", gameObject);
	                
	                SuperManModule.instance.AddSuperGas();
				}
				
			}
        }
    }

    public void SetSuperUIPos(Vector3 UIPos)
    {
		startTime = Time.time;
        SuperUIPos = UIPos;
		// Integer Range excludes 3, so the offset is -3 to 2, shifting X by -1.5 to 1 units.
		int offset = Random.Range(-3, 3);
		DownPos = new Vector3(transform.position.x + (offset * 0.5f), 6, -5);
        fly = true;
    }

    IEnumerator StartGetGas()
    {
        yield return new WaitForSeconds(0.5f);
		GetGasFlag = true;
    }
}
