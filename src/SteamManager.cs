/*
 * Keeps one persistent object that starts the Steam API, pumps its callbacks every frame if
 * start-up succeeded, and shuts the API down when that object is destroyed.
 */
using UnityEngine;
using Steamworks;



[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
	private static SteamManager s_instance;
	private static SteamManager Instance
	{
		get
		{
			if(s_instance == null)
			{
				// With no instance yet, this creates one; AddComponent runs Awake, which registers
				// it and calls SteamAPI.Init.
				return new GameObject("SteamManager").AddComponent<SteamManager>();
			}
			else
			{
				return s_instance;
			}
		}
	}

	private bool m_bInitialized;
	public static bool Initialized
	{
		get
		{
			return Instance.m_bInitialized;
		}
	}

	void Awake()
	{

		if(s_instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			s_instance = this;
			DontDestroyOnLoad(gameObject);
			m_bInitialized = SteamAPI.Init();
		}
	}
	
	void OnEnable()
	{
		if(s_instance == null)
		{
			s_instance = this;
		}
		
		if(m_bInitialized == false)
		{
			return;
		}


	}

	void OnDestroy()
	{
		if(s_instance != this)
		{
			return;
		}
		
		s_instance = null;

		if(m_bInitialized == false)
		{
			return;
		}

		SteamAPI.Shutdown();
	}
	
	void Update()
	{
		if(m_bInitialized == false)
		{
			return;
		}

		// The CallResult handlers in SteamFunctions fire only from inside this call.
		SteamAPI.RunCallbacks();
	}
}
