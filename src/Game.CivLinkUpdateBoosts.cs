/*
 * Handles the player-facing actions of the game controller and runs its per-frame loop. Profile
 * and civilization actions store their state through Saver and send form posts to Secrets.URL from
 * coroutines, then refresh the profile menus. Update moves the camera, handles artifact taps, and
 * turns taps into block damage, pickup collection or boss hits. It also moves the camera down
 * toward EndSpot, which is derived from the nearest blocks under the dig footprint, and starts the
 * boss sequence when the depth level changes. Boost counts live in Saver under "Boosts"+index, and
 * PowerupsActive flags are shared between PowerupUse, CheckBoosts and the tap code.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public partial class Game : MonoBehaviour
{
    /// <summary>
    /// Closes the name-entry popup; the typed name is saved only when Which is true, but the
    /// EnteringCivName coroutine is stopped and the menus refreshed either way. StopCoroutine by
    /// string only stops a coroutine that was started by the same string name.
    /// </summary>
    public virtual void ConfirmCivRename(bool Which){
        EnteringPopupName = false;
        StopCoroutine("EnteringCivName");
        if (Which){
            Saver.Set("CivName", PopupNameEntryText.text);
            CivName = PopupNameEntryText.text;
            Saver.Save();
        }
        UpdateProfileCivMenus();
        PopupButton1.interactable = true;
    }

    /// <summary>
    /// Runs each tutorial part only once per install: the "Tutorial"+Part flag is set and saved
    /// before Tutorial is called, so later triggers with the same Part do nothing.
    /// </summary>
    public virtual void TutorialTrigger(string Part){
        if (!Saver.GetBoolean("Tutorial"+Part)){
            Saver.Set("Tutorial"+Part,true);
            Tutorial(Part);
        }
    }

    /// <summary>
    /// Empty here; it is virtual, so a subclass can supply the tutorial content for each Part.
    /// </summary>
    public virtual void Tutorial(string Part){
    }

    /// <summary>
    /// Flips the persisted MuteIt flag and applies it at once; the music is only stopped when
    /// muting, not restarted when unmuting.
    /// </summary>
    public virtual void ToggleSound(){
        Saver.Set("MuteIt",!Saver.GetBoolean("MuteIt"));
        Menu.MuteAudio(Saver.GetBoolean("MuteIt"));
        if (Saver.GetBoolean("MuteIt")){
            MenuMusic.Stop();
            BossMusic.Stop();
        }
        Saver.Save();
    }

    public virtual void RatePopup(bool Which){
        if (Which){
            Menu.Rate();
        }
    }

    /// <summary>
    /// Opens the store page for a fixed package id, using the link builder that matches the
    /// storefront Menus reports; any storefront other than the first one gets the second link.
    /// </summary>
    public virtual void CivCrafterDownload(){
        if (Menus.AndroidStorefront() == AndroidStorefronts.Google){
            Application.OpenURL(Menus.GenerateGoogleLink("com.evbebex.civclicker"));
        }else{
            Application.OpenURL(Menus.GenerateAmazonLink("com.evbebex.civclicker"));
        }
    }

    /// <summary>
    /// The submit button starts disabled with an empty input, so CivLinkCheck must see six
    /// characters before a submit is possible.
    /// </summary>
    public virtual void ShowCivLink(){
        CivLinkMenu.SetActive(true);
        CivLinkButton.interactable = false;
        CivLinkInput.text = String.Empty;
    }

    /// <summary>
    /// Upper-cases the input in place and enables submit only at exactly six characters; for
    /// example "ab12cd" becomes "AB12CD" and enables it, while five or seven characters disable it.
    /// </summary>
    public virtual void CivLinkCheck(){
        CivLinkInput.text = CivLinkInput.text.ToUpper();
        if (CivLinkInput.text.Length == 6){
            CivLinkButton.interactable = true;
        }else{
            CivLinkButton.interactable = false;
        }
    }

    /// <summary>
    /// Unlinking stores an empty CivID rather than removing the key, so later posts send an empty
    /// "cid" field.
    /// </summary>
    public virtual void CivUnlink(){
        Saver.Set("CivID",String.Empty);
        Saver.Save();
        UpdateProfileCivMenus();
    }

    public virtual void CivLinkExit(){
        CivLinkMenu.SetActive(false);
        if (ActivePane=="tap"){
            CivPopup(false);
        }
    }

    public virtual void CivLinkSubmit(){
        StartCoroutine(CivLinkSubmitExecute());
    }

    /// <summary>
    /// Posts the link code, the current CivID and the access key to linkcode.php. A reply counts as
    /// success only when there is no error and the text is not "0".
    /// </summary>
    public virtual IEnumerator CivLinkSubmitExecute(){
        bool Done;
        {
            WWWForm LinkForm;
            Done = false;
            LinkForm = new WWWForm();
            LinkForm.AddField("code",CivLinkInput.text);
            LinkForm.AddField("cid",Saver.GetString("CivID"));
            LinkForm.AddField("access",Secrets.AccessKey);
            WWW LinkRequest;
            LinkRequest = new WWW(Secrets.URL+"linkcode.php",LinkForm);
            yield return LinkRequest;
            if ((string.IsNullOrEmpty(LinkRequest.error) && LinkRequest.text!="0")){
                string[] LinkParsed;
                int i;
                // The reply is read as comma-separated key,value pairs that are written straight
                // into Saver; "CivID,X7,CivName,Rome" sets two keys, and a trailing key with no
                // value is skipped by the i+1 bound.
                LinkParsed = Regex.Split(LinkRequest.text,",");
                i = 0;
                while (i+1<LinkParsed.Length){
                    Saver.Set(LinkParsed[i], LinkParsed[i+1]);
                    i+=2;
                }
                Saver.Save();
                if (ActivePane=="tap"){
                    CivPopup(false);
                }
                CivLinkMenu.SetActive(false);
            }else{
                if (Settings.Language == "English"){
                    Menu.Popup("Please check the code and try again.");
                }else{
                    Menu.Popup(Loc.L("CheckCode"));
                }
            }
            // Re-runs the input check so the submit button's state matches the text again after
            // either outcome.
            CivLinkCheck();
            Done = true;
        }
        // Done is already true by this point, so UpdateProfileCivMenus runs right after the
        // request is handled.
        while(!(Done)){
            yield return null;
        }
        UpdateProfileCivMenus();
    }

    /// <summary>
    /// A delivery needs some stored gold or at least 50 stone; for example 0 gold with 49 stone is
    /// refused, while 0 gold with 50 stone is sent.
    /// </summary>
    public virtual void ProfileCivDeliver(){
        if (Saver.GetInt("GoldStored")==0 && Saver.GetInt("Stone")<50){
            if (Settings.Language=="English"){
                Menu.Popup("You must have at least 1 gold or 50 stone to send a delivery");
            }else{
                Menu.Popup(Loc.L("DeliveryReq"));
            }
        }else{
            // Sends the whole current stone and gold amounts. AddStuff deducts them once the
            // delivery is taken.
            StartCoroutine(AddStuff(Saver.GetInt("Stone"),Saver.GetInt("GoldStored")));
        }
    }

    /// <summary>
    /// Makes two requests in order: the delivery post to endpoint.php, then a summary post to
    /// summary.php that runs whether or not the delivery succeeded.
    /// </summary>
    public virtual IEnumerator AddStuff(int StoneAmount, int GoldAmount){
        WWW PageReq;
        bool Done;
        WWWForm Form;
        WWWForm CheckForm;
        string NameCheck;
        {
            PageReq = null;
            Done = false;
            Form = new WWWForm();
            Form.AddField("stone",StoneAmount);
            Form.AddField("gold",GoldAmount);
            // Each delivery reports one game along with the stone and gold.
            Form.AddField("games",1);
            Form.AddField("cid",Saver.GetString("CivID"));
            Form.AddField("access",Secrets.AccessKey);
            CheckForm = new WWWForm();
            CheckForm.AddField("cid",Saver.GetString("CivID"));
            CheckForm.AddField("version",BundleVersion);
            CheckForm.AddField("access",Secrets.AccessKey);
            NameCheck = Saver.GetString("CivName");
            // Names shorter than three characters are sent as "Civilization", so an empty or
            // two-letter name still gives the server a name.
            if (NameCheck.Length<3){
                CheckForm.AddField("name","Civilization");
            }else{
                CheckForm.AddField("name",NameCheck);
            }
            // The lang field is a pipe-separated list with English as the fallback: "English|" for
            // English, or for example "French|English" for another language.
            if (Settings.Language=="English"){
                CheckForm.AddField("lang","English|");
            }else{
                CheckForm.AddField("lang",Settings.Language+"|English");
            }
            PageReq = new WWW(Secrets.URL+"endpoint.php",Form);
            yield return PageReq;
            if ((string.IsNullOrEmpty(PageReq.error))){
                // On success the reply text is cleaned and used as the receiving name in the
                // popup.
                NameCheck = Menus.Clean(PageReq.text);
                // Subtracts the amounts that were sent, not the current totals, so resources
                // gained while the request was in flight are kept; for example sending 120 stone
                // and then having 150 leaves 30.
                Saver.Set("Stone",Saver.GetInt("Stone")-StoneAmount);
                Saver.Set("GoldStored",Saver.GetInt("GoldStored")-GoldAmount);
                Saver.Save();
                if (Settings.Language=="English"){
                    Menu.Popup("Your delivery was added to " + NameCheck);
                }else{
                    Menu.Popup(Loc.L("AddedDelivery")+" "+NameCheck);
                }
            }else{
                if (Settings.Language=="English"){
                    Menu.Popup("An error occurred while transmitting the delivery");
                }else{
                    Menu.Popup(Loc.L("TransmitDeliveryError"));
                }
            }
            Done = true;
            PageReq = new WWW(Secrets.URL+"summary.php",CheckForm);
            yield return PageReq;
            if ((string.IsNullOrEmpty(PageReq.error))){
                // The raw summary reply is stored as CivSummary and the profile menus are rebuilt
                // from it.
                Saver.Set("CivSummary",PageReq.text);
                UpdateProfileCivMenus();
            }
        }
        while (!(Done)){
            yield return null;
        }
    }

    /// <summary>
    /// The 20-currency reward is only granted the first time HasShared is set; the TradeRate row is
    /// hidden one frame later.
    /// </summary>
    public virtual IEnumerator RatedApp(){
        if (!Saver.GetBoolean("HasShared")){
            AddCurrency(20);
        }
        Saver.Set("HasShared",true);
        Saver.Save();
        yield return null;
        Rows["TradeRate"].Row.SetActive(false);
    }

    public virtual void ProfileHelp(){
        Application.OpenURL("http://evbebex.com/civminer/support/");
    }

    public virtual void ProfileBoards(){
        Menu.ShowLeaderboards();
    }

    public virtual void ProfileAwards(){
        Menu.ShowAchievements();
    }

    /// <summary>
    /// Runs every frame: camera sway and look, artifact taps, either the digging loop or the boss
    /// fight, then camera depth, HUD values, the level check and the drill.
    /// </summary>
    public virtual void Update(){
        Menu.CheckButtons();
        // Debug builds only: Space toggles UltraTap and grants one of each boost 0 to 4, and a
        // fourth finger touching down toggles UltraTap.
        if (Input.GetKeyDown(KeyCode.Space) && Debug.isDebugBuild){
            UltraTap = !UltraTap;
            AddBoosts(0);
            AddBoosts(1);
            AddBoosts(2);
            AddBoosts(3);
            AddBoosts(4);
        }
        if (Debug.isDebugBuild && Input.touchCount>3){
            if (Input.GetTouch(3).phase==TouchPhase.Began){
                UltraTap = !UltraTap;
            }
        }
        // Two phase pairs advance at different rates, and each axis adds a sine and a cosine of
        // amplitude 1.5, so sway stays within ±3 times CameraSwayFactor degrees and rarely
        // repeats.
        CameraSway.x += 1.2f*Time.deltaTime*CameraSwaySpeed;
        CameraSway.y += 0.8f*Time.deltaTime*CameraSwaySpeed;
        CameraSway2.x += 0.7f*Time.deltaTime*CameraSwaySpeed;
        CameraSway2.y += 0.5f*Time.deltaTime*CameraSwaySpeed;
        CameraSwayUsable = new Vector2(Mathf.Sin(CameraSway.x)*1.5f+Mathf.Cos(CameraSway2.x)*1.5f,Mathf.Sin(CameraSway.y)*1.5f+Mathf.Cos(CameraSway2.y)*1.5f)*CameraSwayFactor;
        Quaternion PreserveCurrentRotation;
        Quaternion Target;
        Vector3 TargetPos;
        // CameraLookState picks the look target: 0 is the fixed point CameraTargetLook, 1 is the
        // fixed Euler rotation CameraTargetRotation, 2 follows CameraTarget, and 3 follows a point
        // between CameraTarget and CameraTarget2. Each state eases toward its target rotation with
        // Lerp at Time.deltaTime times CameraLookFactor.
        if (CameraLookState==0){
            // The rotation is set to the target look, turned by the sway in local space with
            // Rotate, read back, and then restored, so only the Lerp below actually moves the
            // camera.
            PreserveCurrentRotation = transform.rotation;
            transform.rotation = Quaternion.LookRotation(CameraTargetLook-transform.position);
            transform.Rotate(new Vector3(CameraSwayUsable.x,CameraSwayUsable.y,0));
            Target = transform.rotation;
            transform.rotation = PreserveCurrentRotation;
            transform.rotation = Quaternion.Lerp(transform.rotation, Target, Time.deltaTime * CameraLookFactor);
        }else if (CameraLookState==1){
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(CameraTargetRotation)*Quaternion.Euler(new Vector3(CameraSwayUsable.x,CameraSwayUsable.y,0)), Time.deltaTime * CameraLookFactor);
        }else if (CameraLookState==2){
            if (CameraTarget != null){
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(CameraTarget.position-transform.position)*Quaternion.Euler(new Vector3(CameraSwayUsable.x,CameraSwayUsable.y,0)), Time.deltaTime * CameraLookFactor);
                // The last followed position is kept so that CameraLookAt can keep aiming there
                // once the target object is gone.
                CameraTargetLast = CameraTarget.position;
            }else{
                CameraLookAt(CameraTargetLast);
            }
        }else if (CameraLookState==3){
            if (CameraTarget && CameraTarget2){
                // Mixes the two targets by CameraTargetRatio; 0 gives CameraTarget, 1 gives
                // CameraTarget2 and 0.25 gives a point a quarter of the way from the first to the
                // second.
                TargetPos = CameraTarget.position*(1-CameraTargetRatio) + CameraTarget2.position*CameraTargetRatio;
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(TargetPos-transform.position)*Quaternion.Euler(new Vector3(CameraSwayUsable.x,CameraSwayUsable.y,0)), Time.deltaTime * CameraLookFactor);
                CameraTargetLast = TargetPos;
            }else{
                CameraLookAt(CameraTargetLast);
            }
        }
        Ray CastFromCursor;
        RaycastHit RayHit;
        if (RotatingArtifacts){
            foreach(CustomTouch Touch in Menus.Touches){
                if (Touch.phase==TouchPhase.Began){
                    // This raycast uses the touch's own position. Layer mask 1<<14 restricts hits
                    // to layer 14 within 300 units.
                    CastFromCursor = GetComponent<Camera>().ScreenPointToRay(new Vector3(Touch.position.x,Touch.position.y,0));
                    RayHit = new RaycastHit();
                    if (Physics.Raycast(CastFromCursor, out RayHit, 300, 1<<14)) {
                        // Remembers where the press began and which artifact was hit, so a release
                        // can be matched to the same artifact.
                        StartingPosition = Touch.position;
                        StartingArtifact = RayHit.collider.gameObject.name;
                    }
                }else if (Touch.phase==TouchPhase.Moved){
                    // A drag longer than 0.1 inch, which is 0.1 times Settings.DPI in pixels,
                    // cancels the pending artifact press.
                    if (Vector2.Distance(StartingPosition, Touch.position)>0.1f * Settings.DPI){
                        StartingArtifact = String.Empty;
                    }
                }else if (Touch.phase==TouchPhase.Ended){
                    if (StartingArtifact!=String.Empty){
                        string[] StartingParts;
                        // Artifact object names are read as "Kind,Number"; a name like "Stone,2"
                        // calls StoneButtonPressed(2), and other kinds only clear the pending
                        // press.
                        StartingParts = Regex.Split(StartingArtifact, ",");
                        if (StartingParts[0]=="Stone"){
                            StoneButtonPressed(int.Parse(StartingParts[1]));
                        }
                        StartingArtifact = String.Empty;
                    }
                }
            }
        }
        // IsCritical is cleared at the start of each frame, so it is true only for a frame in
        // which a critical hit happened.
        IsCritical = false;
        if (!AtBoss){
            // New layers are built while the deepest built layer is less than a fog distance below
            // the camera.
            if (transform.position.y-RenderSettings.fogEndDistance<Deepest){
                BuildLayer();
            }
            BarrierFound = false;
            int MaxChecked;
            float MinChecked;
            int YFound;
            // Scans layers from floor(EndSpot) down to one fog distance below it, across the X and
            // Z footprint, and stops at the first layer that holds any block. The sentinel values
            // plus the breaks leave all three loops at once.
            MaxChecked = Convert.ToInt32(Mathf.Floor(EndSpot));
            MinChecked = MaxChecked-RenderSettings.fogEndDistance;
            YFound = 0;
            int i;
            int X;
            int Z;
            i = MaxChecked;
            while (i>MinChecked){
                X = ReqXStart;
                while (X<=ReqXEnd){
                    Z = ReqZStart;
                    while (Z<=ReqZEnd){
                        if (TargetDictionary.ContainsKey(new VoxPos(X,i,Z))){
                            BarrierFound = true;
                            YFound = i;
                            i = -9999;
                            Z = 9999;
                            X = 9999;
                            break;
                        }
                        Z += 1;
                    }
                    if (BarrierFound){
                        break;
                    }
                    X += 1;
                }
                if (BarrierFound){
                    break;
                }
                i -= 1;
            }
            // Counts the blocks in the found layer; with no hit YFound stays 0 and layer 0 is
            // counted.
            int BaseToolLevel;
            BaseToolLevel = 0;
            X = ReqXStart;
            while (X<=ReqXEnd){
                Z = ReqZStart;
                while (Z<=ReqZEnd){
                    if (TargetDictionary.ContainsKey(new VoxPos(X,YFound,Z))){
                        BaseToolLevel += 1;
                    }
                    Z += 1;
                }
                X += 1;
            }
            // With no barrier the target sinks by 2 units per second; otherwise it rests above the
            // barrier. For example, a barrier at -20 with 3 blocks, BlockSize 1 and a minimum
            // distance of 2 gives -20 + 0.5 + 0.5 + 2 = -17.
            if (YFound==0){
                EndSpot -= Time.deltaTime * 2;
            }else{
                EndSpot = YFound + BaseToolLevel/6f + BlockSize/2f + MinimumDistanceFromBarrier;
            }
            PowerupAutoDelay += Time.deltaTime;
            // Any held key or touch eases the shovel into its swing pose, and it returns to rest
            // otherwise, at a rate of 25 times deltaTime.
            if (Input.anyKey){
                Shovel.localRotation = Quaternion.Lerp(Shovel.localRotation, new Quaternion(0.2f,-0.4f,0.7f,0.5f), Time.deltaTime * 25);
            }else{
                Shovel.localRotation = Quaternion.Lerp(Shovel.localRotation, new Quaternion(0,-0.1f,0.8f,0.6f), Time.deltaTime * 25);
            }
            foreach(CustomTouch Touch in Menus.Touches){
                // A touch digs when it begins; while held, it digs every frame in UltraTap, or,
                // with powerup 1 active, once PowerupAutoDelay passes PowerupAutoDelayWait, which
                // the reset below restarts.
                if ((UltraTap && (Menu.Stationary(Touch) || Menu.Moved(Touch))) || (Menu.Began(Touch) || (PowerupsActive[1] && !(PowerupAutoDelay <= PowerupAutoDelayWait) && (Menu.Stationary(Touch) || Menu.Moved(Touch))))){
                    PowerupAutoDelay = 0;
                    CastFromCursor = GetComponent<Camera>().ScreenPointToRay(new Vector3(Touch.position.x,Touch.position.y,0));
                    // Taps reach only 8 units. Layer 29 is treated as blocks, 28 as pickups and 26
                    // as the video chest.
                    if (Physics.Raycast(CastFromCursor, out RayHit, 8)) {
                        if (RayHit.collider.gameObject.layer==29){
                            GameObject TouchHit;
                            Vector3 TouchPosition;
                            int TypeIndex;
                            float Multiplier;
                            bool AnyDroppables;
                            float SpecialMultiplier;
                            TouchHit = RayHit.collider.gameObject;
                            TouchPosition = TouchHit.transform.position;
                            TypeIndex = TargetDictionary[new VoxPos(TouchHit.transform.position)].TypeIndex;
                            if (TypeIndex>=0){
                                // ToolCurve is the block's toughness divided by the tool power and
                                // is persisted at once; negative TypeIndex values skip it.
                                ToolCurve = TypeDictionary[TypeIndex].Toughness/ToolPowerCached();
                                Saver.Set("ToolCurve",ToolCurve);
                            }
                            // Each combo step adds 10 percent, so a combo of 5 gives 1.5. Powerup
                            // 2 replaces this with a flat 2 instead of stacking with it.
                            Multiplier = 1f * (Combo * 0.1f + 1);
                            if (PowerupsActive[2]){
                                SmashParticles.transform.position = RayHit.point;
                                SmashParticles.Stop();
                                SmashParticles.Play();
                                Multiplier = 2;
                            }
                            AnyDroppables = false;
                            if (PowerupsActive[4]){
                                SplashParticles.transform.position = RayHit.point;
                                SplashParticles.Stop();
                                SplashParticles.Play();
                                // Splash damage to the neighbours uses the multiplied power, and
                                // any block it breaks counts toward the drop sounds.
                                AnyDroppables = DealSplashDamage(TouchHit,ToolPowerCached()*Multiplier);
                            }
                            SpecialMultiplier = 0;
                            // A crit needs a random roll below TuneCritChance and the BrokeA3Block
                            // flag. It multiplies by 10, so a combo of 5 that crits hits for 15
                            // times the tool power.
                            if (!(UnityEngine.Random.value>=Menus.Tune("TuneCritChance")) && Saver.GetBoolean("BrokeA3Block")){
                                SpecialMultiplier = 1;
                                Multiplier*=10;
                                IsCritical = true;
                                CriticalExplosion.transform.position = RayHit.point;
                                CriticalExplosion.Stop();
                                CriticalExplosion.Play();
                                CriticalSource.Play();
                            }
                            // A true result is treated as the block breaking: repeated hits on the
                            // same type grow the combo, while a different type calls AddCombo(0)
                            // before LastType is updated.
                            if (DamageBlock(TouchHit,TypeIndex,ToolPowerCached()*Multiplier,SpecialMultiplier)){
                                if (TypeIndex>=0){
                                    if (TypeIndex==LastType){
                                        AddCombo(1);
                                    }else{
                                        AddCombo(0);
                                    }
                                    LastType = TypeIndex;
                                }
                                AnyDroppables = true;
                                AudioDig.pitch = 1;
                                AudioDig.Play();
                            }else{
                                // Pitch rises as the block loses health: at Health 0.6 it is 0.2
                                // plus a random 0.4 to 0.9, giving 0.6 to 1.1.
                                AudioDig.pitch = (1-TargetDictionary[new VoxPos(TouchPosition)].Health)*0.5f + UnityEngine.Random.Range(0.4f,0.9f);
                                AudioDig.Play();
                                // The drill is only sent when it has no current target and powerup
                                // 0 is active.
                                if (!DrillTarget && PowerupsActive[0]){
                                    StartCoroutine(TargetWithDrill(TouchHit,TypeIndex));
                                }
                                StartCoroutine(SetColors(TouchHit));
                            }
                            if (AnyDroppables){
                                PlayCreateSound(CreateClips);
                                PlayCreateSound(PickupClips);
                            }
                            PlusThing(ToolPowerCached()*Multiplier,true);
                            // Blocks at the original top layer show fragments with the grass
                            // block's texture instead of their own.
                            if (TouchPosition.y==OriginalDeepest){
                                ShowFragments(RayHit.normal,RayHit.point,GrassBlock.renderer.sharedMaterial.mainTexture as Texture2D,false);
                            }else{
                                ShowFragments(RayHit.normal,RayHit.point,TouchHit.renderer.sharedMaterial.GetTexture("_MainTex") as Texture2D,false);
                            }
                        }else if (RayHit.collider.gameObject.layer==28){
                            int CountedInGroup;
                            Vector3 ClickedPosition;
                            CountedInGroup = 0;
                            ClickedPosition = RayHit.collider.gameObject.transform.position;
                            List<GameObject> DumpPickups;
                            // Iterates a copy of Pickups, so the loop does not depend on Pickups
                            // staying unchanged while the CountPickup coroutines start.
                            DumpPickups = new List<GameObject>(Pickups);
                            foreach(GameObject Pickup in DumpPickups){
                                // Every pickup within 1 unit of the tapped one is collected with
                                // it, and the group size is passed to PickupSound.
                                if (Vector3.Distance(ClickedPosition, Pickup.transform.position)<1){
                                    CountedInGroup+=1;
                                    StartCoroutine(CountPickup(Pickup));
                                }
                            }
                            DumpPickups.Clear();
                            StartCoroutine(PickupSound(CountedInGroup));
                            BingThisFrame = false;
                        }else if (RayHit.collider.gameObject.layer==26){
                            ShowFragments(RayHit.normal,transform.position-new Vector3(0,2,0),RayHit.collider.gameObject.renderer.sharedMaterial.GetTexture("_MainTex") as Texture2D,false);
                            VideoChest.gameObject.SetActive(false);
                        }
                    }
                    // Outside UltraTap only the first qualifying touch is handled each frame.
                    if (!UltraTap){
                        break;
                    }
                }
            }
        }else{
            // The boss timer runs down only while attacks are allowed and the boss is alive; the
            // display shows one decimal.
            if (AllowBossAttack && BossHealth>0){
                BossCount -= Time.deltaTime;
            }
            TapBossTimer.text = BossCount.ToString("F1");
            if (BossHealth>0){
                // Keeps the camera target no more than one unit below the camera during the fight.
                if (Mathf.Abs(EndSpot)-Mathf.Abs(transform.position.y)>1){
                    EndSpot = transform.position.y-1;
                }
                // BossDiedCatch makes sure Died starts once, even though the timer stays below
                // zero on later frames.
                if (BossCount<0 && !BossDiedCatch){
                    BossDiedCatch = true;
                    StartCoroutine(Died());
                }else{
                    foreach(CustomTouch Touch in Menus.Touches){
                        // Only the first touch that begins is handled, whatever it hits, and only
                        // while the player is alive; boss hits are on layer 30.
                        if (!YouDied && Menu.Began(Touch)){
                            CastFromCursor = GetComponent<Camera>().ScreenPointToRay(new Vector3(Touch.position.x,Touch.position.y,0));
                            if (Physics.Raycast(CastFromCursor, out RayHit, 8)) {
                                GameObject TouchHit;
                                float BossMultiplier;
                                TouchHit = RayHit.collider.gameObject;
                                if (TouchHit.layer==30){
                                    BossMultiplier = 1;
                                    // Boss crits use the same chance as block crits but multiply
                                    // by 5 and do not need the BrokeA3Block flag.
                                    if (!(UnityEngine.Random.value>=Menus.Tune("TuneCritChance"))){
                                        BossMultiplier*=5;
                                        IsCritical = true;
                                        CriticalSource.Play();
                                        CriticalExplosion.transform.position = RayHit.point;
                                        CriticalExplosion.Stop();
                                        CriticalExplosion.Play();
                                    }
                                    PlusThing(ToolPowerCached()*BossMultiplier,false);
                                    ShowFragments(RayHit.normal,RayHit.point,TouchHit.renderer.sharedMaterial.GetTexture("_MainTex") as Texture2D,false);
                                    // Boss health is reduced by the tool power times the crit
                                    // multiplier, as the floating number shows, and is clamped at 0.
                                    BossHealth = Mathf.Clamp(BossHealth-ToolPowerCached()*BossMultiplier, 0, Mathf.Infinity);
                                    PlayCreateSound(BossHitClips);
                                    if (BossHealth<=0){
                                        // The award needs at least 15 seconds left on the timer
                                        // and a depth level above 2.
                                        if (BossCount>=15 && DepthLevel()>2){
                                            Menu.Achievement("awardBoss",100);
                                        }
                                        // A kill drops ten ruby pickups and one fossil pickup,
                                        // then DropIn starts.
                                        PickupCreate(Boss,RubyPickup,-3);
                                        PickupCreate(Boss,RubyPickup,-3);
                                        PickupCreate(Boss,RubyPickup,-3);
                                        PickupCreate(Boss,RubyPickup,-3);
                                        PickupCreate(Boss,RubyPickup,-3);
                                        PickupCreate(Boss,RubyPickup,-3);
                                        PickupCreate(Boss,RubyPickup,-3);
                                        PickupCreate(Boss,RubyPickup,-3);
                                        PickupCreate(Boss,RubyPickup,-3);
                                        PickupCreate(Boss,RubyPickup,-3);
                                        PickupCreate(Boss,FossilPickup,-5);
                                        AudioCrash.Play();
                                        StartCoroutine(DropIn());
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
                TapBossHP.text = Mathf.Ceil(BossHealth) + " hp";
            }
            float BossRatio;
            // The health bar scales by remaining health over total health, and the time bar treats
            // 30 seconds as full, so 15 seconds left shows half.
            BossRatio = BossHealth/BossHealthTotal;
            TapBossFill.localScale = new Vector3(BossRatio * 1, TapBossFill.localScale.y, TapBossFill.localScale.z);
            float TimeRatio;
            TimeRatio = BossCount/30;
            TapBossTimeFill.localScale = new Vector3(TimeRatio * 1, TapBossTimeFill.localScale.y, TapBossTimeFill.localScale.z);
        }
        // The camera eases toward EndSpot vertically, faster in UltraTap: 4 instead of 1.5 times
        // deltaTime.
        if (!UltraTap){
            TargetPos = transform.position;
            TargetPos.y = Mathf.Lerp(TargetPos.y, EndSpot, Time.deltaTime*1.5f);
            transform.position = TargetPos;
        }else{
            TargetPos = transform.position;
            TargetPos.y = Mathf.Lerp(TargetPos.y, EndSpot, Time.deltaTime*4f);
            transform.position = TargetPos;
        }
        // Depth is shown relative to the camera height minus 2: y = 5 shows "+3.0m", and y = -10
        // shows "12.0m" with no sign.
        UsableDepth = transform.position.y-2;
        if (UsableDepth>0){
            TapDepth.text = "+"+UsableDepth.ToString("F1")+"m";
        }else{
            TapDepth.text = Mathf.Abs(UsableDepth).ToString("F1")+"m";
        }
        float Ratio;
        float BarXPosition;
        // The 0.7 power moves the marker faster early on. The offset places it 30 pixels in from
        // each end: ratio 0 gives 30, ratio 1 gives width minus 30, and ratio 0.5 on a 600-pixel
        // bar gives 300.
        Ratio = Mathf.Pow(DepthProgress(),0.7f);
        BarXPosition = TapMiner.transform.parent.gameObject.GetComponent<RectTransform>().rect.width * Ratio + 30*(1-(Ratio*2));
        TapMiner.anchoredPosition = new Vector2(BarXPosition, TapMiner.anchoredPosition.y);
        // The -1 sentinel is filled on the first frame, so the starting level is not taken for a
        // level change that would start a boss.
        if (PreviousLevel==-1){
            PreviousLevel = DepthLevel();
        }
        if (!AtBoss && PreviousLevel!=DepthLevel()){
            BossDiedCatch = false;
            StartCoroutine(BossSequence());
        }
        PreviousLevel = DepthLevel();
        // During a boss fight the effective level stays one below the level just reached.
        if (AtBoss){
            EffectiveLevel = PreviousLevel-1;
        }else{
            EffectiveLevel = PreviousLevel;
        }
        TapLevel.text = PreviousLevel.ToString();
        if (DrillTarget){
            // The drill moves toward a point just above the top face of its target block.
            DrillObj.transform.position = Vector3.Lerp(DrillObj.transform.position, DrillTarget.transform.position + new Vector3(0,BlockSize/2+0.01f,0), Time.deltaTime * 10);
        }else{
            // With no drill target the drill drifts to the side it is already on, one unit beside
            // the camera.
            if (DrillObj.transform.position.x<transform.position.x){
                DrillObj.transform.position = Vector3.Lerp(DrillObj.transform.position, transform.position + new Vector3(-1,0,0), Time.deltaTime * 10);
            }else{
                DrillObj.transform.position = Vector3.Lerp(DrillObj.transform.position, transform.position + new Vector3(1,0,0), Time.deltaTime * 10);
            }
        }
    }

    /// <summary>
    /// Deals half of Damage to the eight blocks around Obj in the same layer (four edge and four
    /// corner neighbours), without a special multiplier. It returns true if any DamageBlock call
    /// returned true.
    /// </summary>
    public virtual bool DealSplashDamage(GameObject Obj, float Damage){
        Vector3 ObjPos;
        VoxPos[] Surrounding;
        bool BrokeAny;
        int i;
        ObjPos = Obj.transform.position;
        Surrounding = new VoxPos[8];
        Surrounding[0] = new VoxPos(ObjPos.x-1,ObjPos.y,ObjPos.z);
        Surrounding[1] = new VoxPos(ObjPos.x+1,ObjPos.y,ObjPos.z);
        Surrounding[2] = new VoxPos(ObjPos.x,ObjPos.y,ObjPos.z-1);
        Surrounding[3] = new VoxPos(ObjPos.x,ObjPos.y,ObjPos.z+1);
        Surrounding[4] = new VoxPos(ObjPos.x-1,ObjPos.y,ObjPos.z-1);
        Surrounding[5] = new VoxPos(ObjPos.x+1,ObjPos.y,ObjPos.z-1);
        Surrounding[6] = new VoxPos(ObjPos.x-1,ObjPos.y,ObjPos.z+1);
        Surrounding[7] = new VoxPos(ObjPos.x+1,ObjPos.y,ObjPos.z+1);
        BrokeAny = false;
        for (i=0;i<Surrounding.Length;i++){
            if (TargetDictionary.ContainsKey(Surrounding[i])){
                Voxel Target;
                Target = TargetDictionary[Surrounding[i]];
                if (DamageBlock(Target.Obj,Target.TypeIndex,Damage*0.5f,0)){
                    BrokeAny = true;
                }
            }
        }
        return BrokeAny;
    }

    /// <summary>
    /// CheckBoosts runs after the increment, so the buttons show the new count at once.
    /// </summary>
    public virtual void AddBoosts(int Kind){
        Saver.Set("Boosts"+Kind.ToString(),Saver.GetInt("Boosts"+Kind.ToString())+1);
        CheckBoosts();
    }

    /// <summary>
    /// Updates every powerup button from its saved count and its PowerupsActive flag; the
    /// zero-count case is checked first, so after the last boost is used the button looks locked
    /// while the count still reads "0".
    /// </summary>
    public virtual void CheckBoosts(){
        int i;
        for (i=0;i<PowerupButtonBases.Length;i++){
            int HeldAmount;
            float LockedAlpha;
            Color LockedColor;
            float ActiveAlpha;
            Color ActiveColor;
            float InactiveAlpha;
            Color InactiveColor;
            HeldAmount = Saver.GetInt("Boosts"+i.ToString());
            // The count text is shown while any are held or the powerup is running, and is blank
            // otherwise.
            if (HeldAmount>=1 || PowerupsActive[i]){
                PowerupButtonTimers[i].text = HeldAmount.ToString();
            }else{
                PowerupButtonTimers[i].text = String.Empty;
            }
            if ((HeldAmount==0)){
                PowerupButtons[i].interactable = false;
                LockedAlpha = 0.5f;
                LockedColor = PowerupButtonBases[i].color;
                LockedColor.a = LockedAlpha;
                PowerupButtonBases[i].color = LockedColor;
                PowerupButtonImages[i].fillAmount = 0;
            }else if (PowerupsActive[i]){
                ActiveAlpha = 0.5f;
                ActiveColor = PowerupButtonBases[i].color;
                ActiveColor.a = ActiveAlpha;
                PowerupButtonBases[i].color = ActiveColor;
                PowerupButtons[i].interactable = false;
            }else{
                InactiveAlpha = 1.0f;
                InactiveColor = PowerupButtonBases[i].color;
                InactiveColor.a = InactiveAlpha;
                PowerupButtonBases[i].color = InactiveColor;
                PowerupButtonImages[i].fillAmount = 0;
                PowerupButtons[i].interactable = true;
            }
        }
    }

    /// <summary>
    /// Starts the boost timer, and for index 3 also sets off the dynamite at once.
    /// </summary>
    public virtual void Powerup(int Index){
        StartCoroutine(PowerupUse(Index));
        if (Index==3){
            DynamiteSource.Play();
            int Within;
            int MaxHeight;
            int HeightDifference;
            int i;
            int X;
            int Z;
            Within = 0;
            MaxHeight = -1;
            HeightDifference = 9;
            // Scans down from the layer at ceil(y) across the footprint for
            // MinimumDistanceFromBarrier + 9 layers; for y = -10.3 and a distance of 2 this covers
            // layers -10 to -20. Each block found gets DamageBlock with 0 damage and special
            // multiplier 1.
            i = Convert.ToInt32(Mathf.Ceil(transform.position.y));
            while (i>Mathf.Ceil(transform.position.y)-MinimumDistanceFromBarrier-HeightDifference){
                for (X=ReqXStart;X<ReqXEnd+1;X++){
                    for (Z=ReqZStart;Z<ReqZEnd+1;Z++){
                        if (TargetDictionary.ContainsKey(new VoxPos(X,i,Z))){
                            if (MaxHeight==-1){
                                MaxHeight = i;
                            }
                            Within+=1;
                            Vector3 Position;
                            Position = new Vector3(X,i,Z);
                            DamageBlock(TargetDictionary[new VoxPos(Position)].Obj,TargetDictionary[new VoxPos(Position)].TypeIndex,0,1);
                        }
                    }
                }
                i-=1;
            }
            Dynamite.Play();
        }
    }

    /// <summary>
    /// Uses one stored boost, marks it active, and drives the button fill from 0 to 1 over 15
    /// seconds before clearing the flag and refreshing the buttons.
    /// </summary>
    public virtual IEnumerator PowerupUse(int Index){
        float Duration = 15;
        Saver.Set("Boosts"+Index.ToString(),Saver.GetInt("Boosts"+Index.ToString())-1);
        PowerupsActive[Index] = true;
        CheckBoosts();
        // BoostUsed stores local time as text: the use time for index 3, and the end time (now
        // plus 15 seconds) for the others.
        if (Index==3){
            Saver.Set("BoostUsed"+Index.ToString(),DateTime.Now.ToString());
        }else {
            BoostUsedSource.Play();
            Saver.Set("BoostUsed"+Index.ToString(),DateTime.Now.AddSeconds(Duration).ToString());
        }
        Saver.Save();
        // With a duration of 0 the loop condition 0 >= 0 already holds, so index 3 is deactivated
        // right away and the fill division never runs.
        if (Index==3){
            Duration = 0;
        }
        float ActivePercent;
        {
            ActivePercent = 0;
            while(!((ActivePercent >= Duration))){
                PowerupButtonImages[Index].fillAmount = Mathf.Lerp(0,1,ActivePercent/Duration);
                yield return null;
                ActivePercent += Time.deltaTime;
            }
        }
        PowerupsActive[Index] = false;
        CheckBoosts();
    }

    /// <summary>
    /// Orbits the video chest around the camera position about the world X axis at 10 degrees per
    /// second, and never ends unless it is stopped.
    /// </summary>
    public virtual IEnumerator RotateVideoChest(){
        while(true){
            VideoChest.transform.RotateAround(transform.position,Vector3.right,10 * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// The oil unlock is saved before OilReq stone is removed through AddStone with a negative
    /// amount, and then the oil is shown.
    /// </summary>
    public virtual void GainedOilUpgrade(){
        Saver.Set("UnlockedOil",true);
        AddStone(-OilReq);
        ShowOil();
    }

}
