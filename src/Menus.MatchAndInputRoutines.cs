/*
 * Coroutine state machines for the Menus component. They drive rematch offers, online match setup
 * through GameCenterSend and Google Play Games real-time rooms, server script calls and on-screen
 * keyboard entry. Each enumerator resumes from its _state on every MoveNext, so a plain yield
 * pauses one frame when run by StartCoroutine. The rematch routines share static Menus fields:
 * RematchRequestRoutine resets RematchResponse and WaitingForRematch, and
 * RematchRequestedByOpponentRoutine sets RematchResponse to 1 and waits for WaitingForRematch
 * before calling RematchStart. A simulated opponent (IsSim) is driven by random delays and by
 * RematchData entries fetched from the server.
 */
using System;

using System.Collections.Generic;


using System.Text.RegularExpressions;



using Boo.Lang.Runtime;

using GooglePlayGames;

using GooglePlayGames.BasicApi;

using GooglePlayGames.BasicApi.Multiplayer;

using UnityEngine;

using UnityScript.Lang;

public partial class Menus : MonoBehaviour
{
	internal sealed partial class RematchRequestRoutine : Boo.Lang.GenericGenerator<object>
	{
		internal sealed partial class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{
			/// <summary>
			/// State 0 resets the rematch flags and, for a simulated opponent with no queued data,
			/// posts a form with mode, opponent, advantage, level and win/loss totals. State 2
			/// waits answerDelay, then refuses or forwards data. State 3 waits for the server
			/// reply, and state 4 keeps the offer open for denyTimeout.
			/// </summary>
			public override bool MoveNext()
			{
				int step = _state;
				if (step == 0)
				{
					// Clears any earlier answer so that RematchRequestedByOpponentRoutine waits
					// afresh for WaitingForRematch.
					Menus.RematchResponse = 0;
					Menus.WaitingForRematch = false;
					// The server is asked only when nothing is queued; entries left from an
					// earlier reply are used first.
					if (Menus.IsSim == true && Menus.RematchData.length == 0)
					{
						form = new WWWForm();
						form.AddField("SystemName", App.MultiplayerName);
						form.AddField("DeviceID", Settings.DeviceID);
						form.AddField("GameMode", Menus.NextMode.ToString());
						form.AddField("OpponentDatabaseID", Menus.OpponentDatabaseID);
						form.AddField("Advantage", Menus.Advantage);
						form.AddField("Level", menus.Level().ToString());
						form.AddField("Wins", Saver.GetInt("totalWins"));
						form.AddField("Losses", Saver.GetInt("totalLosses"));
						request = new WWW("http://multiplayer.example/System/" + App.SystemName + "/GameRetrieve.php", form);
					}
					elapsed = default(float);
					// The simulated opponent answers after 0.5 to 10 seconds and keeps the offer
					// open for 6 to 25 seconds; a denyRoll below 0.2 gives a one-in-five refusal.
					answerDelay = UnityEngine.Random.Range(0.5f, 10f);
					denyTimeout = UnityEngine.Random.Range(6f, 25f);
					denyRoll = UnityEngine.Random.Range(0f, 1f);
					// With a real opponent the routine ends here, leaving only the reset flags.
					if (Menus.IsSim != true)
					{
						YieldDefault(1);
						return false;
					}
					step = 2;
				}
				if (step == 2)
				{
					// Example: an answerDelay of 3.5 at 60 frames per second takes about 210
					// frames before the roll is checked.
					if (elapsed < answerDelay)
					{
						elapsed += UnityEngine.Time.deltaTime;
						return YieldDefault(2);
					}
					// This is checked before queued data or the server reply are looked at, so a
					// refusal uses neither.
					if (denyRoll < 0.2f)
					{
						menus.SendMessage("RematchDeniedByOpponent", SendMessageOptions.DontRequireReceiver);
						return false;
					}
					// shift removes the first queued entry, so each rematch uses up one entry.
					if (Menus.RematchData.length > 0)
					{
						opponentData = Menus.RematchData.shift().ToString();
						menus.StartCoroutine_Auto(menus.RematchRequestedByOpponent(opponentData));
						elapsed = 0;
						step = 4;
					}
					else
					{
						step = 3;
					}
				}
				if (step == 3)
				{
					// Polled once per frame with no time limit, unlike states 2 and 4.
					if (!request.isDone)
					{
						return YieldDefault(3);
					}
					if (string.IsNullOrEmpty(request.error))
					{
						// An empty reply counts as a refusal, as does any request error.
						if (request.text == string.Empty)
						{
							menus.SendMessage("RematchDeniedByOpponent", SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							Menus.RematchData = new UnityScript.Lang.Array();
							// Splits the reply on the eight-comma separator into queued entries.
							// Example: "A,,,,,,,,B" starts with A and leaves B for a later
							// rematch.
							Menus.RematchData = (UnityScript.Lang.Array)Regex.Split(request.text, ",,,,,,,,");
							opponentData = Menus.RematchData.shift().ToString();
							menus.StartCoroutine_Auto(menus.RematchRequestedByOpponent(opponentData));
						}
					}
					else
					{
						menus.SendMessage("RematchDeniedByOpponent", SendMessageOptions.DontRequireReceiver);
					}
					// Restarts elapsed so the offer window is measured from here, whatever the
					// reply was.
					elapsed = 0;
					step = 4;
				}
				if (step == 4)
				{
					if (elapsed < denyTimeout)
					{
						elapsed += UnityEngine.Time.deltaTime;
						return YieldDefault(4);
					}
					// The denial is sent even when an offer was forwarded, so a simulated offer
					// expires after denyTimeout.
					if (Menus.IsSim == true)
					{
						menus.SendMessage("RematchDeniedByOpponent", SendMessageOptions.DontRequireReceiver);
					}
					YieldDefault(1);
				}
				return false;
			}
		}

	}

	/// <summary>
	/// Carries the opponent data string that RematchStart receives.
	/// </summary>
	[Serializable]
	internal sealed class RematchRequestedByOpponentRoutine : Boo.Lang.GenericGenerator<object>
	{
		internal string message;

		internal Menus self;

		public RematchRequestedByOpponentRoutine(string Message, Menus self_)
		{
			message = Message;
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new Enumerator(message, self);
		}

		[Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{

			internal string message;

			internal Menus self;

			public Enumerator(string Message, Menus self_)
			{
				message = Message;
				self = self_;
			}

			/// <summary>
			/// Marks a pending rematch and shows the GO_PlayAgain text on the new or legacy UI,
			/// then polls each frame until WaitingForRematch is true. RematchStart runs only if
			/// RematchResponse is still 1 at that point, so a reset meanwhile, such as the one in
			/// RematchRequestRoutine, stops it.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
				case 0:
					Menus.RematchResponse = 1;
					if (Menus.NewUI != null)
					{
						self.GameOverSpeech.text = Loc.L("GO_PlayAgain");
					}
					else
					{
						self.Get("GameOverSpeech").guiText.text = Loc.L("GO_PlayAgain");
					}
					break;
				case 2:
					break;
				default:
					return false;
				}
				// There is no timeout here; the routine waits as long as WaitingForRematch stays
				// false.
				if (Menus.WaitingForRematch == false)
				{
					return YieldDefault(2);
				}
				if (Menus.RematchResponse == 1)
				{
					self.RematchStart(message);
				}
				YieldDefault(1);
				return false;
			}
		}

	}

	[Serializable]
	internal sealed class DisableRematchButtonRoutine : Boo.Lang.GenericGenerator<object>
	{
		internal Menus self;

		public DisableRematchButtonRoutine(Menus self_)
		{
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new Enumerator(self);
		}

		[Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{

			internal Menus self;

			public Enumerator(Menus self_)
			{
				self = self_;
			}

			/// <summary>
			/// State 0 yields once, so the change lands on the next frame. Then the new UI button
			/// is made non-interactable, or the legacy texture and its optional label are tinted
			/// dark grey at half alpha.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
				case 0:
					return YieldDefault(2);
				case 2:
					if (Menus.NewUI != null)
					{
						self.GameOverRematch.interactable = false;
					}
					else
					{
						self.Get("GameOverRematch").guiTexture.color = new UnityEngine.Color(0.25f, 0.25f, 0.25f, 0.5f);
						if (self.Get("GameOverRematchText") != null)
						{
							self.Get("GameOverRematchText").guiText.material.color = new UnityEngine.Color(0.25f, 0.25f, 0.25f, 0.5f);
						}
					}
					YieldDefault(1);
					return false;
				default:
					return false;
				}
			}
		}

	}

	[Serializable]
	internal sealed class GameCenterFoundMatchRoutine : Boo.Lang.GenericGenerator<UnityEngine.WaitForSeconds>
	{
		internal Menus self;

		public GameCenterFoundMatchRoutine(Menus self_)
		{
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<UnityEngine.WaitForSeconds> GetEnumerator()
		{
			return new Enumerator(self);
		}

		[Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.WaitForSeconds>, System.Collections.IEnumerator
		{

			internal Menus self;

			public Enumerator(Menus self_)
			{
				self = self_;
			}

			/// <summary>
			/// Works as a four-second guard. The first call sends StartMatch with fresh sync data
			/// and sets GameCenterFoundMatchRecently, calls within that window end at once, and the
			/// flag clears after the four-second wait. Example: calls at 0 s and 2 s send one
			/// StartMatch, and a call at 5 s sends another.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
				case 0:
					if (Menus.GameCenterFoundMatchRecently == false)
					{
						Menus.GameCenterSend("Camera", "StartMatch", self.GameCenterGenerateSyncData(), true);
						Menus.GameCenterFoundMatchRecently = true;
						return Yield(2, new UnityEngine.WaitForSeconds(4));
					}
					break;
				case 2:
					Menus.GameCenterFoundMatchRecently = false;
					break;
				default:
					return false;
				}
				YieldDefault(1);
				return false;
			}
		}

	}

	[Serializable]
	internal sealed class GameServicesWaitRoutine : Boo.Lang.GenericGenerator<object>
	{
		internal Menus self;

		public GameServicesWaitRoutine(Menus self_)
		{
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new Enumerator(self);
		}

		[Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{

			internal Menus self;

			public Enumerator(Menus self_)
			{
				self = self_;
			}

			/// <summary>
			/// Waits one frame, calls LoadingExit and blanks LoadingMatchText, then polls each
			/// frame while LoadingMenu is active in the hierarchy. One frame after it goes
			/// inactive, if TheFound is still false, GameServicesActiveRoom is cleared and the
			/// real-time room is left.
			/// </summary>
			public override bool MoveNext()
			{
				int step = _state;
				if (step == 0)
				{
					return YieldDefault(2);
				}
				if (step == 2)
				{
					self.LoadingExit("WAITING FOR RESPONSE");
					Menus.LoadingMatchText.text = string.Empty;
					step = 3;
				}
				if (step == 3)
				{
					if (Menus.LoadingMenu.activeInHierarchy == true)
					{
						return YieldDefault(3);
					}
					return YieldDefault(4);
				}
				if (step == 4)
				{
					if (Menus.TheFound == false)
					{
						Menus.GameServicesActiveRoom = false;
						Menus.TheFound = false;
						GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
					}
					YieldDefault(1);
				}
				return false;
			}
		}

	}

	[Serializable]
	internal sealed class GoogleGameServicesWasPressedRoutine : Boo.Lang.GenericGenerator<object>
	{
		internal string name;

		internal Menus self;

		public GoogleGameServicesWasPressedRoutine(string Name, Menus self_)
		{
			name = Name;
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new Enumerator(name, self);
		}

		[Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{

			internal string name;

			internal Menus self;

			public Enumerator(string Name, Menus self_)
			{
				name = Name;
				self = self_;
			}

			/// <summary>
			/// Dispatches on the pressed button's name, and every press first clears
			/// GameServicesActiveRoom and TheFound. The arrow leaves the room and calls Menu.Hid on
			/// the panel. Send and view start AdHold and leave the room, then wait two frames
			/// before opening the invitation screen or the inbox. If GameCenterAuthenticated is
			/// false or the name matches none of the three, nothing more happens.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
				case 0:
					Menus.GameServicesActiveRoom = false;
					Menus.TheFound = false;
					if (name == "GoogleGameServicesArrow")
					{
						GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
						Menus.Menu.Hid("GoogleGameServices");
					}
					else if (name == "GoogleGameServicesSendInvite")
					{
						if (Menus.GameCenterAuthenticated())
						{
							self.StartCoroutine_Auto(self.AdHold());
							GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
							return YieldDefault(2);
						}
					}
					else if (name == "GoogleGameServicesViewInvites")
					{
						if (Menus.GameCenterAuthenticated())
						{
							self.StartCoroutine_Auto(self.AdHold());
							GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
							return YieldDefault(4);
						}
					}
					break;
				case 2:
					return YieldDefault(3);
				case 3:
					// Asks for one to one opponents with variant 0, so every room created here has
					// two players.
					PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1, 1, 0, self.GameServicesMultiplayerListener);
					break;
				case 4:
					return YieldDefault(5);
				case 5:
					PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(self.GameServicesMultiplayerListener);
					break;
				default:
					return false;
				}
				YieldDefault(1);
				return false;
			}
		}

	}

	[Serializable]
	internal sealed class CallScriptRoutine : Boo.Lang.GenericGenerator<object>
	{
		internal string script;

		internal System.Action<string[]> returnFunction;

		internal System.Action failFunction;

		public CallScriptRoutine(string script, System.Action<string[]> returnFunction, System.Action failFunction)
		{
			this.script = script;
			this.returnFunction = returnFunction;
			this.failFunction = failFunction;
		}

		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new Enumerator(script, returnFunction, failFunction);
		}

		[Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{

			/// <summary>
			/// Seconds of deltaTime waited so far; at 16 an unfinished request counts as failed.
			/// </summary>
			internal float elapsed;

			internal WWW post;

			internal string[] split;

			internal string script;

			internal System.Action<string[]> returnFunction;

			internal System.Action failFunction;

			public Enumerator(string script, System.Action<string[]> returnFunction, System.Action failFunction)
			{
				this.script = script;
				this.returnFunction = returnFunction;
				this.failFunction = failFunction;
			}

			/// <summary>
			/// Requests the given script path from the multiplayer server and polls each frame. A
			/// reply with no error is split on ':' and passed to returnFunction; for example
			/// "12:Bob:3" gives ["12", "Bob", "3"], and an empty reply gives one empty string. An
			/// error or a timeout calls failFunction instead. Either callback may be null and is
			/// then skipped.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
				case 0:
					elapsed = default(float);
					post = new WWW("http://multiplayer.example/System/" + script);
					break;
				case 2:
					break;
				default:
					return false;
				}
				// elapsed adds up frame time, so the timeout follows frames rendered.
				if (post.isDone == false && elapsed < 16)
				{
					elapsed += UnityEngine.Time.deltaTime;
					return YieldDefault(2);
				}
				// isDone is checked again because the wait also ends on timeout with the request
				// unfinished.
				if (post.isDone == true && string.IsNullOrEmpty(post.error))
				{
					split = post.text.Split(new char[] { ':' });
					if (returnFunction != null)
					{
						returnFunction(split);
					}
				}
				else
				{
					if (failFunction != null)
					{
						failFunction();
					}
				}
				YieldDefault(1);
				return false;
			}
		}

	}

	[Serializable]
	internal sealed class KeyboardEntryRoutine : Boo.Lang.GenericGenerator<object>
	{
		internal UnityEngine.GUIText targetText;

		internal int maxLength;

		/// <summary>
		/// Receives the keyboard text after each edit, and its return value replaces that text.
		/// </summary>
		internal TokeniserCallback checkFunction;

		internal System.Action updateFunction;

		internal Menus self;

		public KeyboardEntryRoutine(UnityEngine.GUIText TheTargetText, int TheMaxLength, TokeniserCallback TheCheckFunction, System.Action TheUpdateFunction, Menus self_)
		{
			targetText = TheTargetText;
			maxLength = TheMaxLength;
			checkFunction = TheCheckFunction;
			updateFunction = TheUpdateFunction;
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new Enumerator(targetText, maxLength, checkFunction, updateFunction, self);
		}

		[Serializable]
		internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{

			/// <summary>
			/// The keyboard text seen on the previous frame, used to detect edits.
			/// </summary>
			internal string targetCompareText;

			internal UnityEngine.GUIText targetText;

			internal int maxLength;

			internal TokeniserCallback checkFunction;

			internal System.Action updateFunction;

			internal Menus self;

			public Enumerator(UnityEngine.GUIText TheTargetText, int TheMaxLength, TokeniserCallback TheCheckFunction, System.Action TheUpdateFunction, Menus self_)
			{
				targetText = TheTargetText;
				maxLength = TheMaxLength;
				checkFunction = TheCheckFunction;
				updateFunction = TheUpdateFunction;
				self = self_;
			}

			/// <summary>
			/// Opens the on-screen keyboard prefilled with the target text and mirrors it into the
			/// target each frame until the keyboard is done or cancelled. The target, check
			/// function and maximum length are stored on the Menus instance, so a second entry
			/// started meanwhile replaces them. This routine sets KeyboardRestrictTouch and never
			/// clears it.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
				case 0:
					self.TargetText = targetText;
					self.CheckFunction = checkFunction;
					self.MaxLength = maxLength;
					self.KeyboardRestrictTouch = true;
					self.StartCoroutine_Auto(self.AdHold());
					UnityEngine.TouchScreenKeyboard.hideInput = false;
					Menus.Keyboard = UnityEngine.TouchScreenKeyboard.Open(self.TargetText.text, UnityEngine.TouchScreenKeyboardType.Default, false);
					// null matches no keyboard text, so the check and update always run on the
					// first frame.
					targetCompareText = null;
					break;
				case 2:
					break;
				default:
					return false;
				}
				if (Menus.Keyboard.done == false && Menus.Keyboard.wasCanceled == false)
				{
					// Filtering runs only when the text changed since the last frame, so
					// CheckFunction and updateFunction are not called every frame.
					if (Menus.Keyboard.text != targetCompareText)
					{
						Menus.Keyboard.text = self.CheckFunction(Menus.Keyboard.text);
						// Truncates to MaxLength characters. Example: with MaxLength 10, 13 typed
						// characters keep the first 10; at exactly 10 the Substring leaves the
						// text as it was.
						if (UnityScript.Lang.Extensions.get_length(Menus.Keyboard.text) > self.MaxLength - 1)
						{
							Menus.Keyboard.text = Menus.Keyboard.text.Substring(0, self.MaxLength);
						}
						if (updateFunction != null)
						{
							updateFunction();
						}
					}
					self.TargetText.text = Menus.Keyboard.text;
					targetCompareText = Menus.Keyboard.text;
					return YieldDefault(2);
				}
				YieldDefault(1);
				return false;
			}
		}

	}

}
