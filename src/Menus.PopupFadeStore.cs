/*
 * Shows the menu's popup dialogs, runs a full-screen fade overlay, mutes and fades audio, drives
 * in-app purchases through Unibill, and sets up the cross-promotion "More" buttons. Most methods
 * branch on NewUI: when it is set they use uGUI objects, and otherwise they use the record-based
 * GUI path. On the NewUI path, popup buttons report true or false to a callback. On the older
 * path, PopupType and PopupInstance are stored so that PopupWasPressed can act later. Every fade
 * goes through the FadeInOut coroutine, which is started by name and reads the shared FadeSpeed
 * that each wrapper sets just before. AndroidStorefront caches the storefront for the session, and
 * that value picks product IDs and store links.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using Unibill;

public partial class Menus:MonoBehaviour
{
	/// <summary>
	/// Forwards with no image and no delay, so the popup buttons are usable at once.
	/// </summary>
	public virtual	void	Popup(	System.String	TheHead,
								System.String	TheText,
								System.String	Button0,
								System.String	Button1,
								System.Action<bool>	Callback)
								{
		Popup(		TheHead,
					TheText,
					Button0,
					Button1,
					null,
					Callback,
					0);
	}

	/// <summary>
	/// Forwards with a delay and no image.
	/// </summary>
	public virtual		void	Popup(	System.String	TheHead,
									System.String	TheText,
									System.String	Button0,
									System.String	Button1,
									System.Action<bool>	Callback,
									float		Delay)
									{
		Popup(		TheHead,
					TheText,
					Button0,
					Button1,
					null,
					Callback,
					Delay);
	}

	/// <summary>
	/// Forwards with an image and no delay.
	/// </summary>
	public virtual	void	Popup(	System.String	TheHead,
									System.String	TheText,
									System.String	Button0,
									System.String	Button1,
									Sprite	Img,
									System.Action<bool>	Callback)
									{
		Popup(		TheHead,
					TheText,
					Button0,
					Button1,
					Img,
					Callback,
					0);
	}	

	/// <summary>
	/// On the NewUI path, the first button calls Callback(true) and the second calls
	/// Callback(false). A null Callback leaves both buttons with no listeners from here. On the old
	/// path, PopupInstance must already be set, because it is passed on to ShowPopup to identify
	/// the popup.
	/// </summary>
	public virtual	void	Popup(	System.String	TheHead,
									System.String	TheText,
									System.String	Button0,
									System.String	Button1,
									Sprite	Img,
									System.Action<bool>	Callback,
									float	Delay)
									{
		if(NewUI != null)
		{
			if(Img == null)
			{
				PopupButtonIcon.gameObject.SetActive(false);
			}
			else
			{
				PopupButtonIcon.gameObject.SetActive(true);
				PopupButtonIcon.sprite = Img;
			}
			
			// The popup objects are reused, so old listeners are cleared first. Without this, a
			// press would also fire the previous caller's callback.
			PopupButton1.onClick.RemoveAllListeners();
			PopupButton2.onClick.RemoveAllListeners();			
				
			if(Callback != null)
			{
				PopupButton1.onClick.AddListener(()=>{Callback(true);});
				PopupButton2.onClick.AddListener(()=>{Callback(false);});
			}
			
			if(PopupAnimation != null)
			{
				PopupAnimation.Play();
			}					
			PopupMenu.SetActive(true);
			// In this two-button form the exit button stays disabled, so the popup is closed
			// through its two buttons.
			PopupExitButton.interactable = false;				
			PopupButton1.gameObject.SetActive(true);
			PopupButton2.gameObject.SetActive(true);				
			PopupButton1Text.text = Button0.ToUpper();
			PopupButton2Text.text = Button1.ToUpper();				

			// Restarting by name cancels an earlier delay run before the new one begins. This way
			// the latest popup's delay decides when the buttons come back.
			if(Delay > 0)
			{
				StopCoroutine("PopupExitDelayMulti");
				StartCoroutine("PopupExitDelayMulti",Delay);
			}
			
			// When there is no separate heading field, heading and text are joined. For example,
			// "Error" and "Try later" become "Error. Try later". An empty heading shows the text
			// alone.
			if(PopupUIHeadText != null)
			{
				PopupUIHeadText.text = TheHead;
				PopupUIText.text = TheText;
			}
			else
			{
				if(TheHead != string.Empty)
				{
					PopupUIText.text = ""+TheHead+". "+TheText;
				}
				else
				{
					PopupUIText.text = TheText;
				}
			}
		}
		else
		{
			// Type 2 marks a two-button popup, and ShowPopup uses the type to hide the share
			// holder.
			PopupType = 2;
			ShoRec("PopupTwo");
			PopupTwo1Text.text = Button0.ToUpper();
			PopupTwo2Text.text = Button1.ToUpper();
			ShowPopup(TheHead,TheText,PopupInstance,false);
		}
	}
	
	/// <summary>
	/// Disables the single exit button for Delay seconds and then enables it again.
	/// </summary>
	public virtual	IEnumerator	PopupExitDelaySingle(	float	Delay)
	{
		PopupExitButton.interactable = false;
		yield return new WaitForSeconds(Delay);
		PopupExitButton.interactable = true;
	}
	
	/// <summary>
	/// Disables both popup buttons for Delay seconds. If StopCoroutine cuts this short, the buttons
	/// stay disabled until the new run finishes.
	/// </summary>
	public virtual	IEnumerator	PopupExitDelayMulti(	float	Delay)
	{
		PopupButton1.interactable = false;
		PopupButton2.interactable = false;
		yield return new WaitForSeconds(Delay);
		PopupButton1.interactable = true;
		PopupButton2.interactable = true;
	}	
	
	/// <summary>
	/// Single-button popup, old UI only. Type 1 marks it for ShowPopup.
	/// </summary>
	public virtual	void	Popup1(	System.String	TheHeadText,
									System.String	TheText,
									System.String	Instance,
									System.String	ButtonOne)
									{
		if(NewUI != null)
		{
			Debug.LogError("Popup1() not supported in new UI system");
		}
		else
		{
			PopupType = 1;
			ShoRec("PopupOne");
			Popup1Text.text = ButtonOne.ToUpper();					
			ShowPopup(TheHeadText,TheText,Instance,false);
		}
	}
	
	/// <summary>
	/// A callback that does nothing, for the Popup2 variants. On the old path their result comes
	/// through PopupWasPressed and the stored PopupInstance instead.
	/// </summary>
	public virtual	void	Popup2BlankReturn(	bool	Which){}

	/// <summary>
	/// Old UI only. Instance is stored before forwarding so the resulting popup carries it.
	/// </summary>
	public virtual	void	Popup2(	System.String	TheHeadText,
									System.String	TheText,
									System.String	Instance)
									{
		if(NewUI != null)
		{
			Debug.LogError("Popup2() not supported in new UI system");
		}
		else
		{
			PopupInstance = Instance;
			Popup(TheHeadText,TheText,Popup2BlankReturn);
		}
	}

	/// <summary>
	/// Old UI only. The forward goes to the five-argument Popup, which on the old path passes the
	/// just-stored PopupInstance to ShowPopup.
	/// </summary>
	public virtual	void	Popup2(	System.String	TheHeadText,
									System.String	TheText,
									System.String	Instance,
									System.String	ButtonOne,
									System.String	ButtonTwo)
									{
		if(NewUI != null)
		{
			Debug.LogError("Popup2() not supported in new UI system");
		}
		else
		{
			PopupInstance = Instance;
			Popup(TheHeadText,TheText,ButtonOne,ButtonTwo,Popup2BlankReturn);
		}
	}

	/// <summary>
	/// Type 3 is the only popup type for which ShowPopup leaves PopupShareHolder untouched.
	/// </summary>
	public virtual	void	PopupShare(	System.String	TheHeadText,
										System.String	TheText,
										System.String	Instance)
										{
		if(NewUI != null)
		{
			if(NewUI != null)
			{
				Debug.LogError("PopupShare() not supported in new UI system");
			}
		}
		else
		{
			PopupType = 3;
			ShoRec("PopupShare");
			ShowPopup(TheHeadText,TheText,Instance,false);
		}
	}
	
	/// <summary>
	/// Shared display step for old-UI popups; it does nothing when NewUI is set. Unless
	/// DontBreakText is set, the text is wrapped with BreakText at PopupBreakLength. Heading and
	/// text are upper-cased, and BackSound is played on EffectsSource when it is assigned.
	/// </summary>
	public virtual	void	ShowPopup(System.String	TheHeadText,
									  System.String	TheText,
									  System.String	Instance,
									  bool		DontBreakText)
									  {
		if(NewUI != null){return;}
		
		// Every type except share hides the share holder, so a one- or two-button popup never
		// shows the share controls left over from an earlier popup.
		if(PopupType != 3 && PopupShareHolder != null)
		{
			PopupShareHolder.SetActive(false);
		}

		PopupInstance = Instance;
		
		if(!DontBreakText)
		{
			TheText = BreakText(TheText,PopupBreakLength);
		}
		
		Sho("Popup");
			
		PopupHeadText.text = TheHeadText.ToUpper();
		PopupText.text = TheText.ToUpper();
		
		if(BackSound != null)
		{
			EffectsSource.clip = BackSound;
			EffectsSource.volume = BackVolume;
			EffectsSource.Play();
		}
	}	
	
	/// <summary>
	/// Old-UI button handler, keyed by record name. Each recognised name closes the popup. Only the
	/// first button of a two-button popup acts on PopupInstance: "UnlockNotEnough" sends ShowStore
	/// and "Rate" calls Rate. Unknown names do nothing.
	/// </summary>
	public virtual	void	PopupWasPressed(	System.String Name)
	{
		if(NewUI != null){return;}
		
		if(Name == "PopupTwo1")
		{
			if(PopupInstance == "UnlockNotEnough")
			{
				SendMessage("ShowStore");
			}
			else if(PopupInstance == "Rate")
			{
				Rate();
			}
			
			HidRec("Popup");
		}
		else if(Name == "PopupTwo2")
		{
			HidRec("Popup");
		}
		else if(Name == "Popup1")
		{
			HidRec("Popup");
		}
		else if(Name == "PopupShareFacebook")
		{
			HidRec("Popup");
		}
		else if(Name == "PopupShareTwitter")
		{
			HidRec("Popup");
		}
	}		
	
	public virtual	void	RateApp()
	{
		// The instance name "Rate" is what makes the first button call Rate in PopupWasPressed.
		// Popup2 only logs an error when NewUI is set.
		Menu.Popup2(Loc.L("RateHead"),Loc.L("RateBody"),"Rate",Loc.L("Rate"),Loc.L("No"));
	}
	
	/// <summary>
	/// Sends RatedApp, which needs no receiver, and then opens the store page for this app. Any
	/// storefront value other than Google gets the Amazon link. That includes the default value
	/// returned when the storefront file is missing.
	/// </summary>
	public virtual	void	Rate()
	{
		SendMessage("RatedApp",SendMessageOptions.DontRequireReceiver);
		
		if(AndroidStorefront() == AndroidStorefronts.Google)
		{
			Application.OpenURL(GenerateGoogleLink(App.BundleID));
		}
		else
		{
			Application.OpenURL(GenerateAmazonLink(App.BundleID));
		}
	}
	
	/// <summary>
	/// Builds the fade overlay once; the Fade methods need it in place first. On the NewUI path it
	/// makes a black stretched Image with a Button and a CanvasGroup. On the old path it makes a
	/// screen-sized GUITexture plus a 1x1 white LightTexture for light fades.
	/// </summary>
	public virtual	void	InitializeFade()
	{
		GameObject	TheGameObject = new GameObject("Fade");
		
		if(NewUI != null)
		{
			TheGameObject.layer = 5;
			TheGameObject.transform.SetParent(NewUI.transform);
			// After SetParent the object is already the last child. It is kept last so uGUI draws
			// it over its siblings.
			TheGameObject.transform.SetSiblingIndex(NewUI.transform.childCount - 1);
			
			TheGameObject.AddComponent(typeof(RectTransform));
			TheGameObject.AddComponent(typeof(CanvasRenderer));
			FadeImage = (Image)TheGameObject.AddComponent(typeof(Image));
			
			TheGameObject.transform.localScale = Vector3.one;
			TheGameObject.transform.localRotation = Quaternion.identity;
			TheGameObject.transform.localPosition = Vector3.zero;
			
			((RectTransform)TheGameObject.GetComponent(typeof(RectTransform))).anchorMin = Vector2.zero;
			((RectTransform)TheGameObject.GetComponent(typeof(RectTransform))).anchorMax = Vector2.one;
			
			FadeImage.color = Color.black;
			
			TheGameObject.AddComponent(typeof(Button));
			
			// FadeInOut turns raycast blocking on and off through this CanvasGroup, so the overlay
			// can catch clicks during a fade.
			FadeCanvasGroup = (CanvasGroup)TheGameObject.AddComponent(typeof(CanvasGroup));
		}
		else
		{
			TheGameObject.layer = GUI.layer;
			TheGameObject.transform.position = new Vector3(0,0,FadeDepth);
			
			// Zero x and y scale lets pixelInset alone set the on-screen size in pixels.
			TheGameObject.transform.localScale = new Vector3(0,0,1.0f);
			TheGameObject.transform.parent = GUI.transform;
			
			FadeTexture = (GUITexture)TheGameObject.AddComponent("GUITexture");
			FadeTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
			
			FadeTexture.texture = DarkTexture;
			
			VRSetupFade();
			
			LightTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			LightTexture.SetPixel(0,0,Color.white);
			LightTexture.Apply();		
		}
	}	
	
	/// <summary>
	/// Dark fade at the default speed of 0.4 alpha per second. On NewUI the current alpha is kept
	/// and only the colour is set to black. Starting by name after StopCoroutine leaves one fade
	/// driving the overlay, and the caller can yield on this to wait for it.
	/// </summary>
	public virtual	IEnumerator	Fade(	float	TargetAlpha)
	{
		if(NewUI != null)
		{
			FadeImage.color = new Color(0,0,0,FadeImage.color.a);
		}
		else
		{
			FadeTexture.texture = DarkTexture;
		}
		
		FadeSpeed = 0.4f;
		
		StopCoroutine("FadeInOut");
		yield return StartCoroutine("FadeInOut",TargetAlpha);
	}	
	
	/// <summary>
	/// Same as the dark fade, but with the caller's speed.
	/// </summary>
	public virtual	IEnumerator	Fade(	float	TargetAlpha,
										float	Speed)
										{
		if(NewUI != null)
		{
			FadeImage.color = new Color(0,0,0,FadeImage.color.a);
		}
		else
		{
			FadeTexture.texture = DarkTexture;
		}
		
		FadeSpeed = Speed;
		
		StopCoroutine("FadeInOut");
		yield return StartCoroutine("FadeInOut",TargetAlpha);
	}	
	
	/// <summary>
	/// White fade at the default speed. The old path swaps in LightTexture.
	/// </summary>
	public virtual	IEnumerator	FadeLight(	float	TargetAlpha)
	{
		if(NewUI != null)
		{
			FadeImage.color = new Color(1,1,1,FadeImage.color.a);
		}
		else
		{
			FadeTexture.texture = LightTexture;
		}
		
		FadeSpeed = 0.4f;
		
		StopCoroutine("FadeInOut");
		yield return StartCoroutine("FadeInOut",TargetAlpha);
	}	
	
	/// <summary>
	/// White fade with the caller's speed.
	/// </summary>
	public virtual	IEnumerator	FadeLight(	float	TargetAlpha,
											float	Speed)
											{
		if(NewUI != null)
		{
			FadeImage.color = new Color(1,1,1,FadeImage.color.a);
		}
		else
		{
			FadeTexture.texture = LightTexture;
		}
		
		FadeSpeed = Speed;
		
		StopCoroutine("FadeInOut");
		yield return StartCoroutine("FadeInOut",TargetAlpha);
	}	
	
	/// <summary>
	/// Writes FadeImage only, so it needs the NewUI overlay. The tint keeps the current alpha.
	/// </summary>
	public virtual	IEnumerator	FadeColor(	float TargetAlpha,
											Color Col)
											{
		FadeImage.color = new Color(Col.r,Col.g,Col.b,FadeImage.color.a);
		
		FadeSpeed = 0.4f;
		
		StopCoroutine("FadeInOut");
		yield return StartCoroutine("FadeInOut",TargetAlpha);
	}	
	
	/// <summary>
	/// Tinted fade with the caller's speed.
	/// </summary>
	public virtual	IEnumerator	FadeColor(	float	TargetAlpha,
											Color	Col,
											float	Speed)
											{
		FadeImage.color = new Color(Col.r,Col.g,Col.b,FadeImage.color.a);
		
		FadeSpeed = Speed;
		
		StopCoroutine("FadeInOut");
		yield return StartCoroutine("FadeInOut",TargetAlpha);
	}	
	
	/// <summary>
	/// Moves the overlay alpha toward TargetAlpha one frame at a time.
	/// </summary>
	public virtual	IEnumerator	FadeInOut(	float	TargetAlpha)
	{
		// Copies the chosen dark or light texture onto the VRFade material.
		if(IsVR == true)
		{
			VRFade.renderer.sharedMaterial.mainTexture = FadeTexture.texture;
		}
		
		float	CurrentAlpha;
		
		if(NewUI != null)
		{
			// On NewUI, clicks pass through the overlay during the first fade and are blocked
			// during later fades.
			if(FirstFade == true)
			{
				FadeCanvasGroup.blocksRaycasts = false;
			}
			else
			{
				FadeCanvasGroup.blocksRaycasts = true;
			}
			
			// On NewUI, both target and speed are doubled. So Fade(0.5) makes the image fully
			// opaque, and the speed of 0.4 becomes 0.8, which takes 1.25 s from clear. FadeSpeed
			// is doubled in place, and the wrappers reset it before each start.
			TargetAlpha *= 2.0f;
			FadeSpeed *= 2.0f;
			
			CurrentAlpha = FadeImage.color.a;
			
			FadeImage.enabled = true;
		}
		else
		{	
			CurrentAlpha = FadeTexture.color.a;
			FadeTexture.enabled = true;
		}
		
		// IsFadingOut is true only while the alpha rises, and it is cleared at the end.
		if(TargetAlpha > CurrentAlpha)
		{
			IsFadingOut = true;
		}
		
		// Only one of the two loops runs. Each frame steps by FadeSpeed*deltaTime, and the last
		// value may overshoot the target. Written values are clamped to 0..1 on NewUI and to
		// 0..0.5 on the old path. For example, old path from 0 to 0.5 at 0.4 takes about 1.25 s.
		while(CurrentAlpha > TargetAlpha)
		{
			CurrentAlpha -= FadeSpeed*Time.deltaTime;
			
			// Unity's bool conversion on NewUI works here as a null check.
			if(NewUI)
			{
				Color	ImageColor = FadeImage.color;
				ImageColor.a = Mathf.Clamp(CurrentAlpha,0,1);
				FadeImage.color = ImageColor;
			}
			else
			{
				Color	TextureColor = FadeTexture.color;
				TextureColor.a = Mathf.Clamp(CurrentAlpha,0,0.5f);
				FadeTexture.color = TextureColor;
			}
						
			yield return null;
		}
		
		while(CurrentAlpha < TargetAlpha)
		{
			CurrentAlpha += FadeSpeed*Time.deltaTime;
			if(NewUI != null)
			{
				Color	ImageColor = FadeImage.color;
				ImageColor.a = Mathf.Clamp(CurrentAlpha,0,1);
				FadeImage.color = ImageColor;
			}
			else
			{
				Color	TextureColor = FadeTexture.color;
				TextureColor.a = Mathf.Clamp(CurrentAlpha,0,0.5f);
				FadeTexture.color = TextureColor;
			}
			
			yield return null;
		}		
		
		// When fully cleared, the overlay is disabled so it no longer draws.
		if(TargetAlpha == 0)
		{
			if(NewUI != null)
			{
				FadeImage.enabled = false;
			}
			else
			{
				FadeTexture.enabled = false;
			}
		}
		
		IsFadingOut = false;
	}
	
	/// <summary>
	/// Creates EffectsSource, the source that ShowPopup uses for BackSound. It restores the saved
	/// mute through the global AudioListener.volume. When not muted, the volume is left as it is.
	/// </summary>
	public virtual	void	InitializeAudio()
	{
		EffectsSource = (AudioSource)gameObject.AddComponent("AudioSource");
		
		Mute = Saver.GetBoolean("Mute");
		
		if(Mute == true)
		{
			AudioListener.volume = 0.0f;
		}
	}
	
	/// <summary>
	/// Saves the choice at once and applies it. Unmuting sets the volume back to 1.
	/// </summary>
	public virtual	void	MuteAudio(	bool	ShouldMute)
	{
		Mute = ShouldMute;
		
		Saver.Set("Mute",Mute);
		Saver.Save();
		
		if(Mute == true)
		{
			AudioListener.volume = 0.0f;
		}
		else
		{
			AudioListener.volume = 1.0f;
		}
	}
	
	/// <summary>
	/// Starts playback unless fading to silence, then ramps linearly at TheSpeed per second. For
	/// example, 0 to 1 at speed 2 takes about 0.5 s. The volume is snapped to the target at the
	/// end, and a target of 0 stops the source.
	/// </summary>
	public virtual	IEnumerator	FadeAudio(	AudioSource		TheSource,
											float			TargetVolume,
											float			TheSpeed)
											{
		if(TargetVolume != 0)
		{
			TheSource.Play();
		}
		
		float	SourceVolume = TheSource.volume;
		
		if(SourceVolume < TargetVolume)
		{
			while(SourceVolume < TargetVolume)
			{
				SourceVolume += Time.deltaTime*TheSpeed;
				TheSource.volume = SourceVolume;
				
				yield return null;
			}
		}
		else
		{
			while(SourceVolume > TargetVolume)
			{
				SourceVolume -= Time.deltaTime*TheSpeed;
				TheSource.volume = SourceVolume;
				
				yield return null;
			}
		}
		
		TheSource.volume = TargetVolume;
		
		if(TargetVolume == 0)
		{
			TheSource.Stop();
		}
	}
	
	public virtual	void	InitializeIAP()
	{
		// The handlers are attached before Initialise is called.
		Unibiller.onPurchaseComplete += PurchaseCompleted;
		Unibiller.onPurchaseFailed += PurchaseFailed;
		Unibiller.onTransactionsRestored += TransactionsRestored;
		Unibiller.onBillerReady += UnibillReady;					

		List<ProductDefinition> Products = new List<ProductDefinition>();
	
		for(int i = 0; i < App.IAPProducts.Count;i++)
		{
			// The iOS ID is the fallback. A non-empty ID for the current storefront replaces it,
			// and any storefront other than Google reads the Amazon ID.
			System.String	ThisID = App.IAPProducts[i].iOSID;
			
			if(AndroidStorefront() == AndroidStorefronts.Google)
			{
				if(App.IAPProducts[i].GoogleID != System.String.Empty)
				{
					ThisID = App.IAPProducts[i].GoogleID;
				}
			}
			else
			{
				if(App.IAPProducts[i].AmazonID != System.String.Empty)
				{
					ThisID = App.IAPProducts[i].AmazonID;
				}
			}
			
			Products.Add(new ProductDefinition(ThisID,App.IAPProducts[i].Type));
		}
		
		Unibiller.Initialise(Products);
	}
	
	/// <summary>
	/// The store ID is App.BundleID followed by "." and ItemID. The outcome arrives later through
	/// PurchaseCompleted or PurchaseFailed.
	/// </summary>
	public virtual	void	Purchase(	System.String ItemID)
	{
		IsARestore = false;
		StartCoroutine(AdHold());
		
		BeginTransaction();
		
		System.String	TheID = App.BundleID+"."+ItemID;
		
		Unibiller.initiatePurchase(TheID,System.String.Empty);

		Flurry("StartPurchase,Pack,"+ItemID);
	}
	
	/// <summary>
	/// IsARestore marks this flow. The result arrives through TransactionsRestored.
	/// </summary>
	public virtual	void	Restore()
	{
		IsARestore = true;
		BeginTransaction();
		Unibiller.restoreTransactions();
	}
	
	/// <summary>
	/// Only success sets the ready flag and sends UnibillInitialized. Other states change nothing
	/// here.
	/// </summary>
	public virtual	void	UnibillReady(	UnibillState State)
	{
		if(State == UnibillState.SUCCESS)
		{
			UnibillIsReady = true;
			
			SendMessage("UnibillInitialized",SendMessageOptions.DontRequireReceiver);
		}
	}	
	
	/// <summary>
	/// The loading overlay is shown for every storefront except Amazon.
	/// </summary>
	public virtual	void	BeginTransaction()
	{
		if(AndroidStorefront() != AndroidStorefronts.Amazon)
		{
			LoadingDark(Loc.L("Connecting to store"));
		}
	}

	/// <summary>
	/// The purchase is saved before it is passed on. Regex.Replace treats the bundle ID as a
	/// pattern, where each "." matches any character, and removes every match. That turns
	/// BundleID.coins back into coins. The result goes to PublishingPurchaseReceiver when it is
	/// set, and otherwise to this object.
	/// </summary>
	public virtual	void	PurchaseCompleted(	PurchasableItem	Item)
	{
		MadePurchase = true;
		Saver.Set("MadePurchase",true);
		Saver.Save();
		
		if(PublishingPurchaseReceiver == null)
		{
			SendMessage("CompletePurchase",Regex.Replace(Item.Id,App.BundleID+".",System.String.Empty));
		}
		else
		{
			PublishingPurchaseReceiver.SendMessage("CompletePurchase",Regex.Replace(Item.Id,App.BundleID+".",System.String.Empty));
		}

		Hid("Loading");
		
		Flurry("FinishPurchase,Pack,"+Item.Id);
	}

	/// <summary>
	/// The popups are skipped when the platform shows its own notices. A user cancel gets its own
	/// message. The failure message and hiding the loading overlay happen in every case.
	/// </summary>
	public virtual	void	PurchaseFailed(	PurchaseFailedEvent		Event)
	{
		if(!PlatformUsesOwnNotifications)
		{
			if(Event.Reason == PurchaseFailureReason.USER_CANCELLED)
			{
				Popup(Loc.L("PurchaseCancelled"),Loc.L("TryLater"));
			}
			else
			{
				Popup(Loc.L("PurchaseFailed"),Loc.L("TryLater"));
			}
		}
		
		SendMessage("UnibillPurchaseFailed",SendMessageOptions.DontRequireReceiver);
		Hid("Loading");
	}
	
	/// <summary>
	/// An error popup appears only on failure and only when the platform doesn't notify itself. The
	/// loading overlay is always hidden.
	/// </summary>
	public virtual	void	TransactionsRestored(	bool	Successful)
	{
		if(Successful == false)
		{
			if(!PlatformUsesOwnNotifications)
			{
				Popup(Loc.L("Error"),Loc.L("RestoreFailed"));
			}
		}
		
		Hid("Loading");
	}
	
	/// <summary>
	/// Looks up the prefixed ID first and then the raw ID. It returns an empty string when neither
	/// exists, so callers show no price.
	/// </summary>
	public virtual	System.String	PurchasableItemCost(	System.String	ItemID)
	{
		System.String	TheID = App.BundleID+"."+ItemID;
		PurchasableItem Item = Unibiller.GetPurchasableItemById(TheID);
		
		if(Item == null)
		{
			TheID = ItemID;
			Item = Unibiller.GetPurchasableItemById(TheID);
			
			if(Item == null)
			{
				Debug.LogError("Couldn't find purchaseableitem with ID "+TheID);
				return string.Empty;
			}	
		}
		
		return Item.localizedPriceString;
	}	
	
	//ANDROID
	
	public static AndroidStorefronts AndroidStorefront()
	{
		// The storefront name is read from a text resource once per session and parsed with
		// Enum.Parse, which throws on text that is not a member name. A missing file returns the
		// default value without caching it, so each later call loads again and logs again.
		if(!RetrievedAndroidStorefrontThisSession)
		{
			TextAsset TheAsset = (TextAsset)Resources.Load(AndroidStorefrontPath,typeof(TextAsset));
			
			if(TheAsset == null)
			{
				Debug.LogError("Missing Android storefront designation file. Run Evbebex -> Set Up Platform");
				return default(AndroidStorefronts);
			}
			
			RetainedAndroidStorefront = (AndroidStorefronts)System.Enum.Parse(
				typeof(AndroidStorefronts), TheAsset.text);
			RetrievedAndroidStorefrontThisSession = true;
		}
		return RetainedAndroidStorefront;
	}
	
	public static void	InitializePush()
	{
	}
	
	/// <summary>
	/// Takes the first space-separated word of the object's name and uses its last character as a
	/// one-digit index. For example, "More3 Button" selects MoreApps[3]. If the app has no ID for
	/// the current storefront, the image is dimmed and the child labels are shown. It returns the
	/// resource name of the image.
	/// </summary>
	public virtual	System.String	ProcessMoreImage(	GUITexture	TheObject)
	{
		System.String	TheString = TheObject.name.Split(" "[0])[0];
		
		System.String	MoreNumber = TheString.Substring(TheString.Length-1,1);
		
		MoreApp	TheApp = App.MoreApps[System.Int32.Parse(MoreNumber)];
		
		bool	IsVariable = false;
		
		if(AndroidStorefront() == AndroidStorefronts.Google)
		{
			if(TheApp.BundleIDGoogle == System.String.Empty)
			{
				IsVariable = true;
			}
		}
		else if(AndroidStorefront() == AndroidStorefronts.Amazon)
		{
			if(TheApp.BundleIDAmazon == System.String.Empty)
			{
				IsVariable = true;
			}
		}
		
		if(IsVariable == true)
		{
			TheObject.color = new Color(0.2f,0.2f,0.2f,0.5f);
			
			foreach(Transform E in TheObject.transform)
			{
				Color	TextColor = E.guiText.material.color;
				TextColor.a = 0.9f;
				E.guiText.material.color = TextColor;
				E.gameObject.SetActive(true);
			}
		}
		
		return "More"+App.MoreApps[System.Int32.Parse(MoreNumber)].ImageName;
	}
	
	/// <summary>
	/// Collects the direct children named "MoreButton" in hierarchy order and pairs the i-th one
	/// with MoreApps[i]. The loop stops when the apps run out or a MoreComingSoon label is missing.
	/// The remaining buttons then get no sprite or listener, and their checkmark slots stay null.
	/// Apps with no ID for the storefront show the label and their button is disabled.
	/// </summary>
	public virtual	void	ProcessMoreImages(	Transform	TheParent)
	{
		MoreButtons = new List<Button>();
		
		for(int i = 0; i < TheParent.childCount;i++)
		{
			if((TheParent.GetChild(i)).name == "MoreButton")
			{
				MoreButtons.Add((Button)TheParent.GetChild(i).GetComponent(typeof(Button)));
			}
		}		
		
		MoreCheckmarks = new GameObject[MoreButtons.Count];
		
		for(int i = 0; i < MoreButtons.Count;i++)
		{
			if(i >= App.MoreApps.Length)
			{
				Debug.LogError("Expecting "+MoreButtons.Count.ToString()
								+" App.MoreApps entries. Only "
								+App.MoreApps.Length.ToString()+" present");
				break;
			}
			
			MoreApp ThisApp = App.MoreApps[i];
			MoreButtons[i].image.sprite = (Sprite)Resources.Load("More"+ThisApp.ImageName,typeof(Sprite));			
		
			bool	IsVariable = false;
			
			if(AndroidStorefront() == AndroidStorefronts.Google)
			{
				if(ThisApp.BundleIDGoogle == System.String.Empty)
				{
					IsVariable = true;
				}	
			}
			else if(AndroidStorefront() == AndroidStorefronts.Amazon)
			{
				if(ThisApp.BundleIDAmazon == System.String.Empty)
				{
					IsVariable = true;
				}
			}
			
			Text	TheComingSoonText = null;
			
			foreach(Transform E in MoreButtons[i].transform)
			{
				if(E.name == "MoreComingSoon")
				{
					TheComingSoonText = (Text)E.gameObject.GetComponent(typeof(Text));
				}
				else if(E.name == "MoreCheckmark")
				{
					MoreCheckmarks[i] = E.gameObject;
				}				
			}
		
			if(TheComingSoonText != null)
			{
				if(IsVariable == true)
				{
					TheComingSoonText.gameObject.SetActive(true);
					MoreButtons[i].interactable = false;
				}
				else
				{
					TheComingSoonText.gameObject.SetActive(false);
				}
			}
			else
			{
				Debug.LogError("Missing MoreComingSoon text on "+ThisApp.ImageName);
				break;
			}
			
			AddButtonListener(MoreButtons[i],
				(x)=>{MoreLinkOpen(x);},
				i);
		}
	}
	
	/// <summary>
	/// Shows a checkmark for each installed app and returns how many are installed. Empty checkmark
	/// slots are skipped. Storefronts other than Google check the Amazon ID.
	/// </summary>
	public virtual	int	MoreCheckmarksUpdate()
	{
		int Installed = 0;
		
		for(int i = 0; i < MoreCheckmarks.Length;i++)
		{
			if(MoreCheckmarks[i] == null) continue;
			MoreApp ThisApp = App.MoreApps[i];
			
			System.String	ThisID;
			
			if(AndroidStorefront() == AndroidStorefronts.Google)
			{
				ThisID = ThisApp.BundleIDGoogle;
			}
			else
			{
				ThisID = ThisApp.BundleIDAmazon;
			}
			
			if(IsAppInstalled(ThisID) == true)
			{
				MoreCheckmarks[i].gameObject.SetActive(true);
				Installed += 1;
			}
			else
			{
				MoreCheckmarks[i].gameObject.SetActive(false);
			}
		}
		
		return Installed;
	}
	
	/// <summary>
	/// The last character of the name is the index, so a name ending in 2 opens MoreApps[2].
	/// </summary>
	public virtual	void	MoreLink(System.String	ImageName)
	{
		int MoreNumber = System.Int32.Parse(ImageName.Substring(ImageName.Length-1,1));
		MoreLinkOpen(MoreNumber);
	}		
	
	/// <summary>
	/// Opens the store page only when the app has a non-empty ID for the current storefront. Other
	/// storefront values open nothing.
	/// </summary>
	public virtual	void	MoreLinkOpen(	int	MoreNumber)
	{
		MoreApp	TheApp = App.MoreApps[MoreNumber];
		
		if(AndroidStorefront() == AndroidStorefronts.Google)
		{
			if(TheApp.BundleIDGoogle != System.String.Empty)
			{
				Application.OpenURL(GenerateGoogleLink(TheApp.BundleIDGoogle));
			}
		}
		else if(AndroidStorefront() == AndroidStorefronts.Amazon)
		{
			if(TheApp.BundleIDAmazon != System.String.Empty)
			{
				Application.OpenURL(GenerateAmazonLink(TheApp.BundleIDAmazon));
			}
		}
	}
}
