using UnityEngine;
using System.Collections.Generic;

public class TurretScript : MonoBehaviour
{
	[Tooltip("Should the base of the turret rotate toface the player")]
	public bool canTurnBase;
	[Tooltip("Should the rotation of the base be multiplied by -1")]
	public bool reverseBaseRot;
	[Tooltip("Should the rotation of the turret be multiplied by -1")]
	public bool reverseTurretRot;
	[Tooltip("Should the 'AdjustRotation' function be called when calculating the rotation of the base")]
	public bool adjustRotationBase;
	[Tooltip("Should the 'AdjustRotation' function be called when calculating the rotation of the turret")]
	public bool adjustRotationTurret;
	[Tooltip("The minimum rotation of the base")]
	public float minBaseRotation;
	[Tooltip("The maximum rotation of the base")]
	public float maxBaseRotation;
	[Tooltip("The minimum rotation of the turret")]
	public float minTurretRotation;
	[Tooltip("The maximum rotation of the turret")]
	public float maxTurretRotation;

	[Tooltip("Prefab of the ExplosiveShot object, used to get the shot speed")]
	public ExplosiveShot shotPrefab;
	[HideInInspector]
	public PlayerScript player;
	[HideInInspector]
	public List<GameObject> turrets = new List<GameObject>();
	[HideInInspector]
	public List<GameObject> turretPoints = new List<GameObject>();
	public bool canShoot;
	[Tooltip("The layermask used to check if the turret is facing the player")]
	public LayerMask mask;
	void Start()
	{
		 player = ApplicationManager.player;
		for(int i = 0; i < transform.childCount; i++)
		{
			turrets.Add(transform.GetChild(i).gameObject);
		}
		for(int i = 0; i < turrets.Count; i++)
		{
			for(int f = 0; f < turrets[i].transform.childCount; f++)
			{
				if(turrets[i].transform.GetChild(f).name.Contains("TurretPoint"))
				{
					turretPoints.Add(turrets[i].transform.GetChild(f).gameObject);
				}
			}
		}
	}


	void Update()
	{
		// Turrets only aim within 300 units; beyond that canShoot keeps its last value.
		if(Vector3.Distance(player.transform.position, transform.position) < 300)
		{
			canShoot = true;

			//get the predicted position of the player
			Vector3 trajectory = player.transform.forward * 1.8f * player.currentMoveSpeed * player.damageSpeedModifier;
			//get the time it will take to get to the player assuming it hit the players current position
			float time = Vector3.Distance(transform.position, player.transform.position + trajectory) / shotPrefab.speed;
			//multiply the predicted distance of the player by the time it will take to get to the player
			Vector3 trajectoryToTime = player.transform.position + trajectory * time;

			if(canTurnBase)
			{
				transform.LookAt(trajectoryToTime, transform.up);
				Vector3 rot;
				if(adjustRotationBase)
				{
					rot = ShipScript.AdjustRotation(transform.localEulerAngles);
				}
				else
				{
					rot = transform.localEulerAngles;
				}
				Vector3 rawRot = transform.localEulerAngles;
				float baseRotAdd = 90f;

				// Base rotation flips with reverseBaseRot.
				if(reverseBaseRot)
				{
					rot.x *= -1f;
					baseRotAdd *= -1f;
				}

				// The base only turns about local Y, offset by 90 degrees (or -90 when reversed)
				// to match the model's facing.
				transform.localEulerAngles = new Vector3(0, Mathf.Clamp(rot.y + baseRotAdd, minBaseRotation, maxBaseRotation), 0);

				rawRot.y += baseRotAdd;
				
				if(rawRot.y > 360)
				{
					rawRot.y -= 360;
				}
				if(rawRot.y < -360)
				{
					rawRot.y += 360;
				}
				// If clamping moved the base off its aim, the turret may not fire this frame.
				if(ShipScript.AdjustRotation(this.transform.localEulerAngles).y != rawRot.y)
				{
					canShoot = false;
				}
			}

			for(int i = 0; i < turrets.Count; i++)
			{
				turrets[i].transform.LookAt(trajectoryToTime, transform.right);
				Vector3 rot;
				if(adjustRotationTurret)
				{
					rot = ShipScript.AdjustRotation(turrets[i].transform.localEulerAngles);
				}
				else
				{
					rot = turrets[i].transform.localEulerAngles;
				}
				Vector3 rawRot = turrets[i].transform.localEulerAngles;
				if(reverseTurretRot)
				{
					rot.x *= -1f;
				}
				// Barrels pitch about local Z using the aim's X angle, clamped to the turret
				// limits.
				turrets[i].transform.localEulerAngles = new Vector3(0, 0, Mathf.Clamp(rot.x, minTurretRotation, maxTurretRotation));

				// Firing is blocked while a barrel sits within 2 degrees of either limit, where
				// the clamp has stopped it short of its aim (the angle taken in -180 to 180, as
				// the limits are).
				float pitch = ShipScript.AdjustRotation(turrets[i].transform.localEulerAngles).z;
				if(pitch <= minTurretRotation + 2 || pitch >= maxTurretRotation - 2)
				{
					canShoot = false;
				}
			}
		}
	}
}
