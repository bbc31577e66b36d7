using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public partial class Game : MonoBehaviour {
	[System.Serializable]
	internal sealed partial class PowerupTimerGenerator : Boo.Lang.GenericGenerator<object> {
		internal int index;
		internal Game self;
		public PowerupTimerGenerator(int Index, Game self_) {
			index = Index;
			self = self_;
		}
		public override IEnumerator<object> GetEnumerator() {
			return new Enumerator(index, self);
		}
		[System.Serializable]
		internal sealed partial class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, IEnumerator {
			internal float duration;
			internal float elapsed;
			internal int index;
			internal Game self;
			public Enumerator(int Index, Game self_) {
				index = Index;
				self = self_;
			}
			/// <summary>
			/// Runs as a Boo state machine. `_state` is 0 on the first call, 2 when resuming after
			/// a per-frame yield, and 1 once finished, when every later call returns false.
			/// `YieldDefault(2)` hands Unity a null value, which waits one frame, and makes the
			/// next call resume in case 2.
			/// </summary>
			public override bool MoveNext() {
				switch (_state) {
				case 0:
					// Spends one stored boost of type index before anything else, so the count drops
					// even if the timer is later interrupted.
					Saver.Set("Boosts" + index, Saver.GetInt("Boosts" + index) - 1);
					// The flag is set before `CheckBoosts` runs, so the refresh sees this boost as
					// running.
					self.PowerupsActive[index] = true;
					self.CheckBoosts();
					duration = 15f;
					// The saved timestamp differs by boost. Boost 3 records the moment of use.
					// Every other boost records its end time, for example now plus 15 seconds, and
					// plays the use sound.
					if (index == 3) {
						Saver.Set("BoostUsed" + index, System.DateTime.Now.ToString());
					} else {
						self.BoostUsedSource.Play();
						Saver.Set("BoostUsed" + index, System.DateTime.Now.AddSeconds(duration).ToString());
					}
					// Saving here persists the decremented count and the timestamp before the
					// first frame is yielded.
					Saver.Save();
					// For boost 3 the duration is zeroed after saving, so the elapsed < duration check fails
					// at once and the boost switches off on this same first step.
					if (index == 3) {
						duration = 0;
					}
					elapsed = 0f;
					break;
				case 1:
					return false;
				case 2:
					// Each resumed frame adds that frame's delta time, so the timer follows real
					// frame time rather than counting frames.
					elapsed += Time.deltaTime;
					break;
				}
				if (elapsed < duration) {
					// `elapsed / duration` is already within 0..1 here, so the fill equals the
					// fraction used. At 7.5 of 15 seconds the button reads half full.
					self.PowerupButtonImages[index].fillAmount = Mathf.Lerp(0f, 1f, elapsed / duration);
					return YieldDefault(2);
				}
				// Reached once `elapsed` reaches `duration`, or straight away for boost 3. The
				// flag is cleared and the boosts are refreshed again.
				self.PowerupsActive[index] = false;
				self.CheckBoosts();
				// Marks the enumerator finished, so a further `MoveNext` hits case 1 and returns
				// false.
				YieldDefault(1);
				return false;
			}
		}
	}
	[System.Serializable]
	internal sealed class ShakeChestGenerator : Boo.Lang.GenericGenerator<object> {
		internal Game self;
		public ShakeChestGenerator(Game self_) {
			self = self_;
		}
		public override IEnumerator<object> GetEnumerator() {
			return new Enumerator(self);
		}
		[System.Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, IEnumerator {
			internal Vector3 v;
			internal int i;
			internal int count;
			internal Game self;
			public Enumerator(Game self_) {
				self = self_;
			}
			public override bool MoveNext() {
				switch (_state) {
				case 0:
					// Shows the chest and picks a random spin axis in the screen plane.
					// Normalising keeps the spin rate independent of the random components.
					self.VideoChest.gameObject.SetActive(true);
					v = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0f).normalized;
					break;
				case 1:
					return false;
				}
				// The chest spins each frame for as long as it stays active. Play continues past
				// this point only after other code deactivates it, which opens it.
				if (self.VideoChest.gameObject.activeSelf) {
					self.VideoChest.Rotate(v * Time.deltaTime * 60f);
					return YieldDefault(2);
				}
				// The first two openings are scripted. With neither flag set, a coin flip chooses
				// between an artifact and rubies. Say it is rubies: `Vems` is set, and on the
				// second opening the `|| Vems` branch forces the artifact. If the artifact came
				// first instead, `Vart` blocks the left side, so the second opening gives rubies.
				// Either way the two openings yield one of each, in random order.
				if (Saver.GetInt("SeenVideoCrateBefore") < 2) {
					if (!Saver.GetBoolean("Vart") && UnityEngine.Random.value < 0.5f || Saver.GetBoolean("Vems")) {
						self.StartCoroutine(self.PickupCreate(self.transform.position - new Vector3(0.1f, 2f, 0f), self.ArtifactPrefabs[self.GenerateArtifact()], -4));
						Saver.Set("Vart", true);
					} else {
						// Three passes at four offsets around a point two units below the object
						// drop 12 ruby pickups.
						for (i = 0; i < 3; i++) {
							self.StartCoroutine(self.PickupCreate(self.transform.position - new Vector3(0.1f, 2f, 0.1f), self.RubyPickup, -3));
							self.StartCoroutine(self.PickupCreate(self.transform.position - new Vector3(0.1f, 2f, -0.1f), self.RubyPickup, -3));
							self.StartCoroutine(self.PickupCreate(self.transform.position - new Vector3(-0.1f, 2f, 0.1f), self.RubyPickup, -3));
							self.StartCoroutine(self.PickupCreate(self.transform.position - new Vector3(-0.1f, 2f, -0.1f), self.RubyPickup, -3));
						}
						Saver.Set("Vems", true);
					}
					Saver.SetInt("SeenVideoCrateBefore", Saver.GetInt("SeenVideoCrateBefore") + 1);
				} else if (!(UnityEngine.Random.value >= Menus.Tune("TuneArtifactChance"))) {
					self.StartCoroutine(self.PickupCreate(self.transform.position - new Vector3(0.1f, 2f, 0f), self.ArtifactPrefabs[self.GenerateArtifact()], -4));
				} else if (!(UnityEngine.Random.value >= 0.3f)) {
					self.StartCoroutine(self.PickupCreate(self.transform.position - new Vector3(0.1f, 2f, 0.1f), self.BoostPrefabs[UnityEngine.Random.Range(0, self.BoostPrefabs.Length)], -8));
				} else {
					// The integer `Random.Range` excludes its upper bound, so this gives 1 to 3
					// passes, that is 4, 8 or 12 rubies.
					count = UnityEngine.Random.Range(1, 4);
					for (i = 0; i < count; i++) {
						self.StartCoroutine(self.PickupCreate(self.transform.position - new Vector3(0.1f, 2f, 0.1f), self.RubyPickup, -3));
						self.StartCoroutine(self.PickupCreate(self.transform.position - new Vector3(0.1f, 2f, -0.1f), self.RubyPickup, -3));
						self.StartCoroutine(self.PickupCreate(self.transform.position - new Vector3(-0.1f, 2f, 0.1f), self.RubyPickup, -3));
						self.StartCoroutine(self.PickupCreate(self.transform.position - new Vector3(-0.1f, 2f, -0.1f), self.RubyPickup, -3));
					}
				}
				YieldDefault(1);
				return false;
			}
		}
	}
	[System.Serializable]
	internal sealed class MatchmakeRaidGenerator : Boo.Lang.GenericGenerator<WWW> {
		internal Game self;
		public MatchmakeRaidGenerator(Game self_) {
			self = self_;
		}
		public override IEnumerator<WWW> GetEnumerator() {
			return new Enumerator(self);
		}
		[System.Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WWW>, IEnumerator {
			internal float Duration;
			internal float t;
			internal bool timeout;
			internal float Timer;
			internal float ProgressCount;
			internal float Ping;
			internal float PingTotal;
			internal int pings;
			internal float PingCooldown;
			internal int players;
			internal float NextPingCooldown;
			internal float NextPingChange;
			internal WWWForm form;
			internal WWW wAwake;
			internal bool Failed;
			internal string[] Split;
			internal Game self;
			public Enumerator(Game self_) {
				self = self_;
			}
			public override bool MoveNext() {
				switch (_state) {
				case 0:
					// Opens the loading menu and sets up a displayed search animation. The ping
					// and player values are random, while a real request goes out alongside.
					Menu.LoadingExit(Loc.L("Finding match"));
					Duration = 0f;
					t = UnityEngine.Random.Range(4f, 10f);
					timeout = false;
					Timer = 0f;
					ProgressCount = 0f;
					Ping = UnityEngine.Random.Range(0f, 100f);
					PingTotal = 0f;
					pings = 0;
					PingCooldown = UnityEngine.Random.Range(0.1f, 1f);
					// `players` is 2, 3 or 4 and is the number of pings the display counts up to
					// before the wait ends.
					players = UnityEngine.Random.Range(2, 5);
					Menu.LoadingMatchTextSet("0/0");
					NextPingCooldown = UnityEngine.Random.Range(PingCooldown, 1.5f);
					NextPingChange = UnityEngine.Random.Range(PingCooldown, 1f);
					form = new WWWForm();
					form.AddField("DeviceID", Settings.DeviceID);
					// Posts the device ID. Yielding the `WWW` makes Unity resume this enumerator
					// in case 2 once the request completes.
					wAwake = new WWW("http://game-server.example/System/CivTapper/Raid.php", form);
					Failed = false;
					return Yield(2, wAwake);
				case 1:
					return false;
				case 2:
					// On a network error the popup text is localised, except that English uses the
					// full sentence inline. The wait loop below is then skipped because its
					// condition needs an empty error.
					if (!string.IsNullOrEmpty(wAwake.error)) {
						if (Settings.Language != "English") {
							Menu.Popup(Loc.L("MatchmakingFailed"));
						} else {
							Menu.Popup("Matchmaking failed. Please check your internet connection and try again later.");
						}
					}
					break;
				}
				// Keeps running frame by frame until the counted pings reach `players`, or stops
				// at once on a request error.
				if (string.IsNullOrEmpty(wAwake.error) && pings < players && !Failed) {
					Duration += Time.deltaTime;
					ProgressCount += Time.deltaTime;
					// Nothing changes until `Duration` passes the first random cooldown. After
					// that a ping is counted whenever `Duration` passes `NextPingCooldown`, which
					// then moves 0 to 2 seconds ahead.
					if (!(Duration <= PingCooldown)) {
						if (!(Duration <= NextPingCooldown)) {
							pings += 1;
							NextPingCooldown = Duration + UnityEngine.Random.Range(0f, 2f);
						}
						if (!(Duration <= NextPingChange)) {
							NextPingChange = Duration + UnityEngine.Random.Range(0f, 0.5f);
							Ping = UnityEngine.Random.Range(0f, 100f);
						}
						// `PingTotal` sums the current ping over time. A ping of 50 held for 2
						// seconds adds 100 to the rounded figure shown after the slash.
						PingTotal += Ping * Time.deltaTime;
					}
					Menu.LoadingMatchTextSet(pings + "/" + Mathf.Round(PingTotal));
					// Closing the loading menu does not end this loop. It sets `timeout` so that
					// the server reply is ignored once the count finishes.
					if (!Menus.LoadingMenu.activeInHierarchy) {
						timeout = true;
					}
					return YieldDefault(3);
				}
				if (!timeout && string.IsNullOrEmpty(wAwake.error)) {
					// A reply of "x" means the last raid was too recent. Any other reply is split
					// on backticks and must have exactly five fields. Field 0 is not read, fields
					// 1 to 3 go to `invade`, and field 4 must parse as an integer, or `int.Parse`
					// throws.
					if (wAwake.text == "x") {
						Menu.Popup("It has not been long enough since your last raid. Please try again later.");
					} else {
						Split = Regex.Split(wAwake.text, "`");
						if (Split.Length == 5) {
							Menus.Score("boardRaids");
							// The raid time is recorded only when a match is accepted, not on
							// failure.
							Saver.Set("LastRaidTime", System.DateTime.Now.ToString());
							self.invade(0, Split[1], Split[2], Split[3].ToUpper(), int.Parse(Split[4]));
						} else {
							Menu.Popup(Loc.L("MatchmakingFailed"));
						}
					}
				}
				// Every path that reaches the end closes the loading menu, including errors,
				// timeouts and rejected replies.
				Menus.LoadingMenu.SetActive(false);
				YieldDefault(1);
				return false;
			}
		}
	}
	[System.Serializable]
	internal sealed class OilBattleGenerator : Boo.Lang.GenericGenerator<object> {
		internal Game self;
		public OilBattleGenerator(Game self_) {
			self = self_;
		}
		public override IEnumerator<object> GetEnumerator() {
			return new Enumerator(self);
		}
		[System.Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, IEnumerator {
			internal float DamageFrequency;
			internal float TrackerDamage;
			internal float Elapsed;
			internal int time;
			internal float DamageInterval;
			internal float DamageCountdown;
			internal float DamageWait;
			internal float SaveTimer;
			internal int minutes;
			internal int tempSeconds;
			internal string seconds;
			internal Game self;
			public Enumerator(Game self_) {
				self = self_;
			}
			public override bool MoveNext() {
				switch (_state) {
				case 0:
					// This is the delay before the defending side starts draining oil. It is 2 to
					// 20 seconds normally and 0.1 to 1 second in an async raid.
					DamageFrequency = UnityEngine.Random.Range(2f, 20f);
					if (self.AsyncRaid) {
						DamageFrequency = UnityEngine.Random.Range(0.1f, 1f);
					}
					TrackerDamage = UnityEngine.Random.Range(1f, 4f);
					Elapsed = 0f;
					// `time` is the raid length in seconds; the countdown shows `time` minus
					// `Elapsed`.
					time = self.RaidDuration;
					DamageInterval = 0f;
					DamageCountdown = 0f;
					DamageWait = 0f;
					SaveTimer = 0f;
					break;
				case 1:
					return false;
				}
				// Each pass advances every timer by the current frame's delta. There is no case 2
				// in the switch, so resuming after a yield falls straight back into this loop.
				while (true) {
					Elapsed += Time.deltaTime;
					DamageCountdown += Time.deltaTime;
					DamageWait += Time.deltaTime;
					SaveTimer += Time.deltaTime;
					// `DamageCountdown` is never reset, so once the initial delay passes, damage
					// repeats every `DamageInterval`. That interval is 0.05 to 0.1 times
					// `TrackerDamage`, i.e. 0.05 to 0.4 seconds, with 0.05 taken off `OilProgress`
					// each time.
					if (!(DamageCountdown <= DamageFrequency) && !(DamageWait <= DamageInterval)) {
						DamageInterval = UnityEngine.Random.Range(0.05f, 0.1f) * TrackerDamage;
						DamageWait = 0f;
						self.OilProgress = self.OilProgress - 0.05f;
						self.StartCoroutine(self.OilPumpDown());
					}
					// Formats the remaining time as minutes and zero-padded seconds. With 125.7
					// seconds left, `minutes` is 2 and `tempSeconds` is 5, shown as "2:05".
					minutes = (int) Mathf.Floor((time - Elapsed) / 60);
					tempSeconds = (int) ((time - Elapsed) % 60);
					seconds = tempSeconds.ToString();
					if (tempSeconds < 10) {
						seconds = "0" + tempSeconds;
					}
					self.OilTimer.text = minutes + ":" + seconds;
					// About once a second the remaining time and stolen oil are saved, so an
					// interrupted raid can be restored from the "Raid" keys.
					if (!(SaveTimer <= 1)) {
						SaveTimer = 0f;
						Saver.SetInt("RaidRemaining", Mathf.Round(time - Elapsed));
						Saver.Set("RaidProgress", self.OilStolen);
						Saver.Save();
					}
					self.OilPumpUpdate();
					// `EndBattle` stops this coroutine by the name "OilBattle", which only affects
					// a coroutine started with that string.
					if (!(Elapsed < time)) {
						self.StartCoroutine(self.EndBattle());
					}
					// In an async raid the loop repeats within one frame, without yielding, until
					// `Elapsed` reaches `AsyncRaidTimePassed`. This fast-forwards the time that
					// has already passed, reusing the same frame delta for every step. Normal
					// raids yield every pass.
					if (!self.AsyncRaid || Elapsed >= self.AsyncRaidTimePassed) {
						return YieldDefault(2);
					}
				}
			}
		}
	}
	[System.Serializable]
	internal sealed class EndBattleGenerator : Boo.Lang.GenericGenerator<WaitForSeconds> {
		internal Game self;
		public EndBattleGenerator(Game self_) {
			self = self_;
		}
		public override IEnumerator<WaitForSeconds> GetEnumerator() {
			return new Enumerator(self);
		}
		[System.Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator {
			internal Game self;
			public Enumerator(Game self_) {
				self = self_;
			}
			public override bool MoveNext() {
				switch (_state) {
				case 0:
					// Zero and gains get a leading "+", while losses keep their own minus sign.
					// The same text is copied to the plunder screen.
					if (self.OilStolen >= 0) {
						self.OilStolenValue.text = "+" + self.OilStolen;
					} else {
						self.OilStolenValue.text = self.OilStolen.ToString();
					}
					self.PlunderOil.text = self.OilStolenValue.text;
					// The raid is marked inactive and the battle loop stopped before the result
					// screen opens.
					self.RaidActive = false;
					self.StopCoroutine("OilBattle");
					self.PlunderCamera.gameObject.SetActive(true);
					self.PlunderExitButton.interactable = false;
					self.PlunderMenu.SetActive(true);
					Saver.Set("RaidInProgress", false);
					// A positive result counts as a win and a negative one as a loss. A draw of
					// exactly zero updates neither counter.
					if (self.OilStolen > 0) {
						self.PlunderSource.Play();
						self.PlunderTitle.text = Loc.L("Victory").ToUpper();
						Saver.Set("OilWins", Saver.GetInt("OilWins") + 1);
					} else if (self.OilStolen < 0) {
						self.AudioGong.Play();
						self.PlunderTitle.text = Loc.L("Defeat").ToUpper();
						Saver.Set("OilLosses", Saver.GetInt("OilLosses") + 1);
					} else {
						self.AudioGong.Play();
						self.PlunderTitle.text = Loc.L("Draw").ToUpper();
					}
					self.AsyncRaid = false;
					// `AddOil` receives the signed amount, so a defeat reduces oil.
					self.AddOil(self.OilStolen);
					self.ConquestRaidMenu.SetActive(false);
					// The exit button stays disabled for one second. Unity resumes case 2 after
					// the `WaitForSeconds`.
					return Yield(2, new WaitForSeconds(1f));
				case 2:
					self.PlunderExitButton.interactable = true;
					// The career total adds the signed result, so losses lower it.
					Saver.Set("OilGainedCareer", Saver.GetInt("OilGainedCareer") + self.OilStolen);
					Saver.Save();
					self.ShowOil();
					YieldDefault(1);
					return false;
				}
				return false;
			}
		}
	}
	[System.Serializable]
	internal sealed class CheckBoostsGenerator : Boo.Lang.GenericGenerator<WaitForSeconds> {
		internal Game self;
		public CheckBoostsGenerator(Game self_) {
			self = self_;
		}
		public override IEnumerator<WaitForSeconds> GetEnumerator() {
			return new Enumerator(self);
		}
		[System.Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator {
			internal bool HaveBoosts;
			internal bool HaveActiveBoosts;
			internal Game self;
			public Enumerator(Game self_) {
				self = self_;
			}
			public override bool MoveNext() {
				if (_state == 1) {
					return false;
				}
				// Both flags are recomputed from scratch on each pass. With no case for state 2,
				// this body reruns every second until the coroutine is stopped.
				HaveBoosts = false;
				HaveActiveBoosts = false;
				// Uses the shared static `Game.i` as the counter. The loop length comes from
				// `PowerupButtonBases`, so `PowerupButtons` needs at least as many entries.
				for (Game.i = 0; Game.i < self.PowerupButtonBases.Length; Game.i++) {
					if (!HaveBoosts && Saver.GetInt("BoostUpgrades" + Game.i) > 0) {
						HaveBoosts = true;
					}
					// A boost counts as active when its button is non-interactable and it has at
					// least one upgrade.
					if (!self.PowerupButtons[Game.i].interactable && Saver.GetInt("BoostUpgrades" + Game.i) > 0) {
						HaveActiveBoosts = true;
					}
				}
				return Yield(2, new WaitForSeconds(1f));
			}
		}
	}
	// Started by name when the population pane opens (paneSelect), stopped when it closes.
	IEnumerator RotateTools() {
		return new SpinIconsGenerator(this).GetEnumerator();
	}
	[System.Serializable]
	internal sealed class SpinIconsGenerator : Boo.Lang.GenericGenerator<object> {
		internal Game self;
		public SpinIconsGenerator(Game self_) {
			self = self_;
		}
		public override IEnumerator<object> GetEnumerator() {
			return new Enumerator(self);
		}
		[System.Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, IEnumerator {
			internal int i;
			internal Game self;
			public Enumerator(Game self_) {
				self = self_;
			}
			public override bool MoveNext() {
				if (_state == 1) {
					return false;
				}
				for (i = 0; i < self.Tools.Length; i++) {
					// Turns each tool about this object's forward axis at 80 degrees per second in
					// world space. Nothing here ends the loop; it runs until stopped.
					self.Tools[i].transform.Rotate(self.transform.forward * Time.deltaTime * 80f, Space.World);
				}
				return YieldDefault(2);
			}
		}
	}
	[System.Serializable]
	internal sealed class StartDrillingGenerator : Boo.Lang.GenericGenerator<object> {
		internal GameObject Obj;
		internal int TypeIndex;
		internal Game self;
		public StartDrillingGenerator(GameObject Obj, int TypeIndex, Game self_) {
			this.Obj = Obj;
			this.TypeIndex = TypeIndex;
			self = self_;
		}
		public override IEnumerator<object> GetEnumerator() {
			return new Enumerator(Obj, TypeIndex, self);
		}
		[System.Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, IEnumerator {
			internal Vector3 pos;
			internal float counter;
			internal bool broken;
			internal int b;
			internal Voxel V;
			internal GameObject Obj;
			internal int TypeIndex;
			internal Game self;
			public Enumerator(GameObject Obj, int TypeIndex, Game self_) {
				this.Obj = Obj;
				this.TypeIndex = TypeIndex;
				self = self_;
			}
			public override bool MoveNext() {
				switch (_state) {
				case 0:
					// `DrillTarget` marks the block being drilled. It is cleared when drilling
					// ends.
					self.DrillTarget = Obj;
					// The position is cached so the dictionary lookup still works by position
					// after the block object is damaged or removed.
					pos = Obj.transform.position;
					counter = 0;
					break;
				case 1:
					return false;
				}
				// Drilling continues while the block is still registered at its position and boost
				// 0 is running. Losing either ends the coroutine on the next frame.
				if (Game.TargetDictionary.ContainsKey(new VoxPos(pos)) && self.PowerupsActive[0]) {
					counter += Time.deltaTime;
					// One hit lands every `DrillDelay` seconds. `counter` resets only after a hit,
					// so a zero delay hits every frame.
					if (!(counter < self.DrillDelay)) {
						// Fragments come from the top centre of the block, half a block above its
						// position, using its texture.
						self.ShowFragments(Vector3.up, Obj.transform.position + new Vector3(0f, self.BlockSize / 2, 0f), (Texture2D) Obj.renderer.sharedMaterial.GetTexture("_MainTex"), true);
						broken = false;
						// `DamageBlock` returning true is taken as the block breaking. That plays
						// the create and pickup sounds at normal dig pitch.
						if (self.DamageBlock(Obj, TypeIndex, 0f, 0.3f)) {
							broken = true;
							self.PlayCreateSound(self.CreateClips);
							self.PlayCreateSound(self.PickupClips);
							self.AudioDig.pitch = 1f;
							self.AudioDig.Play();
						} else {
							// The pitch rises as health falls. At health 0.4 it is 0.3 plus a
							// random 0.4 to 0.9, giving 0.7 to 1.2.
							self.AudioDig.pitch = (1f - Game.TargetDictionary[new VoxPos(pos)].Health) * 0.5f + UnityEngine.Random.Range(0.4f, 0.9f);
							self.AudioDig.Play();
						}
						// The blocks 1 to 3 world units straight below also take damage: 1 when
						// the top block broke, otherwise 0.3. The offsets are whole units, not
						// multiples of `BlockSize`.
						for (b = 1; b < 4; b++) {
							if (Game.TargetDictionary.ContainsKey(new VoxPos(pos - new Vector3(0f, b, 0f)))) {
								V = Game.TargetDictionary[new VoxPos(pos - new Vector3(0f, b, 0f))];
								if (broken) {
									self.DamageBlock(V.Obj, V.TypeIndex, 0f, 1f);
								} else {
									self.DamageBlock(V.Obj, V.TypeIndex, 0f, 0.3f);
								}
							}
						}
						counter = 0;
					}
					return YieldDefault(2);
				}
				// Reached when the block is gone or the boost has ended.
				self.DrillTarget = null;
				YieldDefault(1);
				return false;
			}
		}
	}
	[System.Serializable]
	internal sealed partial class PickupCreateGenerator : Boo.Lang.GenericGenerator<object> {
		internal Vector3 OriginalPosition;
		internal GameObject PickupObject;
		internal int TypeIndex;
		internal Game self;
		public PickupCreateGenerator(Vector3 OriginalPosition, GameObject PickupObject, int TypeIndex, Game self_) {
			this.OriginalPosition = OriginalPosition;
			this.PickupObject = PickupObject;
			this.TypeIndex = TypeIndex;
			self = self_;
		}
		public override IEnumerator<object> GetEnumerator() {
			return new Enumerator(OriginalPosition, PickupObject, TypeIndex, self);
		}
		[System.Serializable]
		internal sealed partial class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, IEnumerator {
			internal string num;
			internal bool playSound;
			internal int we;
			internal GameObject gInstance;
			internal Transform tInstance;
			internal GameObject ch;
			internal GameObject eff;
			internal Transform eEf;
			internal IEnumerator routine;
			internal IEnumerator cef;
			internal int i;
			internal Vector3 Direction;
			internal float angle;
			internal float distance;
			internal Vector2 a;
			internal Vector2 b;
			internal Vector3 Position;
			internal bool GetPixelColors;
			internal Mesh PMesh;
			internal Vector3[] Vertices;
			internal Color[] colors;
			internal Color[] Colors;
			internal Color color;
			internal int p;
			internal float PickupDistanceStart;
			internal Vector3 PickupDimensions;
			internal float PickupSpread;
			internal Vector3 PickupTimer;
			internal float PickupHeight;
			internal Vector3 PickupWaves;
			internal float PickupCenter;
			internal Vector3 MagnetStart;
			internal Vector3 OriginalPosition;
			internal GameObject PickupObject;
			internal int TypeIndex;
			internal Game self;
			public Enumerator(Vector3 OriginalPosition, GameObject PickupObject, int TypeIndex, Game self_) {
				this.OriginalPosition = OriginalPosition;
				this.PickupObject = PickupObject;
				this.TypeIndex = TypeIndex;
				self = self_;
			}
			public override bool MoveNext() {
				switch (_state) {
				case 0:
					// The drop itself is GatherPickup's: this steps through it frame by frame.
					routine = self.GatherPickup(OriginalPosition, PickupObject, TypeIndex);
					break;
				case 1:
					return false;
				}
				// Each frame advances the `GatherPickup` routine by one step. Its `Current` is
				// passed on so Unity sees whatever wait that routine yielded. The wrapper finishes
				// when the inner routine does.
				if (routine.MoveNext()) {
					return Yield(2, routine.Current);
				}
				YieldDefault(1);
				return false;
			}
		}
	}
}
