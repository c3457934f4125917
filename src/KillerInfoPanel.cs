using UnityEngine;
using UnityEngine.UI;

#if UNITY_IPHONE
using UnityEngine.SocialPlatforms.GameCenter;
#endif

using GameSparks.Core;

using TMPro;

using Random = UnityEngine.Random;

public partial class KillerInfoPanel : MonoBehaviour
{
	private UnityEngine.Animator playerAnimator;
	private float nextEmote;
	private bool firstEmote;
	public int emoteId;
	public UnityEngine.Transform characterPlacementTransform;
	private bool winner;
	public GameObject[] weaponObjs;
	public TextMeshProUGUI rankText;
	public GameObject killedByObj;
	public GameObject extraInfoBar;
	public TextMeshProUGUI levelCount;
	public TextMeshProUGUI trophyCount;
	public Image killerIcon;
	public TextMeshProUGUI killerNameText;
	public TextMeshProUGUI weaponDescriptionText;
	public TextMeshProUGUI weaponNameText;
	public Image weaponIcon;
	public GameObject winBanner;
	public ParticleSystem confetti;

	public void SetRank(int rank)
	{
		rankText.text = $"#{rank}";
	}

	public void Present(MatchManager.CachedPlayerInfo playerInfo, bool isWin = false)
	{	
		killedByObj.SetActive(!isWin);

		if (!isWin && !NetworkManagerTorrinex.IsInOfflineMode())
		{
			extraInfoBar.SetActive(true);

			levelCount.text = playerInfo.level.ToString();
			trophyCount.text = playerInfo.trophies.ToString();	
		}
		else
		{
			extraInfoBar.SetActive(false);
		}

		Sprite ico = PrefabFactory.Instance.GetEmblemSprite(playerInfo.emblemId);

		if (ico == null)
			ico = PrefabFactory.Instance.GetEmblemSprite(0);

		killerIcon.sprite = ico; 

		killerNameText.text = playerInfo.name;

		Weapon weaponPrefab = PrefabFactory.Instance.GetWeaponPrefab (playerInfo.weaponId);

		if (weaponPrefab == null)
		{
			BaseDinosaur dino = PrefabFactory.Instance.GetBaseDinoPrefab(playerInfo.weaponId);

			if (dino != null)
			{
				weaponDescriptionText.text = dino.DescriptionString();
				weaponNameText.text = dino.NameString();

				if (dino.thumbnailImg != null)
					weaponIcon.sprite = dino.thumbnailImg;
				else
					weaponIcon.gameObject.SetActive(false);
			}
			else
			{
				foreach (GameObject weaponObj in weaponObjs)
				{
					weaponObj.SetActive (false);
				}
			}
		}
		else
		{
			weaponDescriptionText.text = weaponPrefab.DescriptionString();
			weaponNameText.text = weaponPrefab.NameString();

			if (weaponPrefab.thumbnailImg != null)
				weaponIcon.sprite = weaponPrefab.thumbnailImg;
			else
				weaponIcon.gameObject.SetActive(false);
		}

		Head head = Head.Create(playerInfo.characterId);
		Body body = null;

		if (head != null)
		{
			body = head.CreateBody();

			if (body != null)
			{
				body.RigHead(head);

				string[] clothingIDs = { playerInfo.armorId_head, playerInfo.armorId_body, playerInfo.armorId_legs, playerInfo.armorId_feet};

				foreach (string id in clothingIDs)
				{
					string clothingJson = PrefabFactory.Instance.GetClothingDescriptor(id);

					Clothing.ClothingComboDescriptor armorDescriptor = JsonUtility.FromJson<Clothing.ClothingComboDescriptor>(clothingJson);

					if (armorDescriptor != null)
					{
						foreach (Clothing.ClothingDescriptor clothingDescriptor in armorDescriptor.clothingParts)
						{
							Clothing clothing = PrefabFactory.Instance.CreateClothingPrefab(clothingDescriptor.id).GetComponent<Clothing>();

							if (clothing != null)
							{
								clothing.type = armorDescriptor.type;
								body.RigClothing(clothing, true, true);
							}
						}
					}
				}

				playerAnimator = body.GetComponentInChildren<Animator>();

				EmoteEffect emoteEffectPrefab = PrefabFactory.Instance.GetEmoteEffect (playerInfo.emoteId);

				if (emoteEffectPrefab != null)
				{
					body.RigEmoteEffect (emoteEffectPrefab);
					playerAnimator.SetInteger ("EmoteType", playerInfo.emoteId);
					playerAnimator.SetBool ("isDeathMenu", true);
					emoteId = playerInfo.emoteId;
					nextEmote = Time.time + 1.0f;
				}

				body.transform.SetParent (characterPlacementTransform);
				body.transform.localScale = Vector3.one;
				body.transform.localPosition = Vector3.zero;
				body.transform.localRotation = Quaternion.identity;		
				Util.SetLayerRecursively (body.gameObject, LayerMask.NameToLayer ("UI"));		
			}
		}

		if (head == null || body == null)
		{
			characterPlacementTransform.gameObject.SetActive (false);
		}

		winBanner.SetActive(isWin);

		if (isWin)
			weaponDescriptionText.text = Localizer.String("gr_653");

		gameObject.SetActive(true);

		winner = isWin;

      KillerInfoAD();
    }



	public void androidGGinit()
	{   
		Purchaser.GGIsReward = false;
		AndroidJavaClass AdControl = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject Ad = AdControl.GetStatic<AndroidJavaObject>("currentActivity");
		Ad.Call("GGinit");
    }

    public void KillerInfoAD()
	{
		Debug.Log("此处游戏失败界面弹出"); 
      if(Purchaser.GGInt == "1")
		{
			if(PlayerPrefs.GetInt("wFail", 0) == 0)
			{
				PlayerPrefs.SetInt("wFail", 1);
			}
			else if (PlayerPrefs.GetInt("wFail", 0) == 1)
			{
				PlayerPrefs.SetInt("wFail", 2);
			}
			else if (PlayerPrefs.GetInt("wFail", 0) == 2)
			{
				androidGGinit();
				PlayerPrefs.SetInt("wFail", 0);
			}
		}		
      if(Purchaser.GGInt == "2")
		{
			if(PlayerPrefs.GetInt("wFail", 0) == 0)
			{
				PlayerPrefs.SetInt("wFail", 1);
			}
			else if (PlayerPrefs.GetInt("wFail", 0) == 1)
			{
				androidGGinit();
				PlayerPrefs.SetInt("wFail", 0);
			}
		}	
		if(Purchaser.GGInt == "3")
		{
			androidGGinit(); 
		}	
	}

	public void CheckForWin()
	{
		if (winner)
		{
			SoundManager.PlaySound2D (GameSound.Menu_Results_First);
			confetti.Play ();
		}
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
		MenusManager.Instance().OpenMenu(MenuType.MP_MATCH_OVER);

	}

	private void killerUI()
	{
		Transform[] transKiller  = gameObject.transform.GetComponentsInChildren<Transform>(); 
		for(int i = 0; i < transKiller.Length; i++)
		{
			if(transKiller[i].GetComponent<UnityEngine.UI.Text>() != null)
			{
				if(transKiller[i].GetComponent<UnityEngine.UI.Text>().text == "You Placed")
				{
					transKiller[i].GetComponent<UnityEngine.UI.Text>().text = "你的排名";
				}
				if(transKiller[i].GetComponent<UnityEngine.UI.Text>().text == "1ST")
				{
					transKiller[i].GetComponent<UnityEngine.UI.Text>().text = "第一名";
				}
				if(transKiller[i].GetComponent<UnityEngine.UI.Text>().text == "杀害：")
				{
					transKiller[i].GetComponent<UnityEngine.UI.Text>().text = "击败:";
				}
				if(transKiller[i].GetComponent<UnityEngine.UI.Text>().text == "NEXT")
				{
					transKiller[i].GetComponent<UnityEngine.UI.Text>().text = "下一步";
				}

			}
		}		
	}
	private void Update()
	{
		killerUI();
		if (playerAnimator != null)
		{
			if (Time.time >= nextEmote)
			{
				firstEmote = false;
				playerAnimator.SetInteger ("EmoteType", emoteId);
				playerAnimator.SetTrigger ("Emote");
				playerAnimator.SetBool("isDeathMenu", true);

				nextEmote = Time.time + Random.Range (6.0f, 10.0f);
			}
			else if (firstEmote)
			{
				playerAnimator.SetTrigger ("Menu");
				playerAnimator.SetBool("isDeathMenu", true);
				firstEmote = false;
			}
		}
	}
}
