/*
 * Builds quest and chapter listings for display by combining chapter, quest and world master data
 * read through the peer classes with the player's progress in Model.User and in PlayerPrefs, and
 * sends the quest-related API requests. Each request method takes callbacks; a successful response
 * is unpacked with MsgPack's ObjectPacker, and some handlers update Model.User before reporting
 * completion, so the caller sees the new state. Room requests report success only after the
 * returned RoomSocket has opened. IsEventOpen decides from JST server time whether an event
 * chapter is listed, and GetEventBannerString turns the time left into a localized label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack;
using Stylish;
using UnityEngine;
using BestHTTP;

public class QuestModel : BaseModel {

	public QuestModel(GameModel model)
		:base(model)
	{
	}

	public Chapters GetChapter(ulong chapterId) {
		return BaseChaptersPeer.RetrieveByPK(chapterId);
	}

	/// <summary>
	/// Returns the chapter's 1-based position among all chapters of its world sorted by id, or 1
	/// when the chapter has no world id or it is 0. Example: world chapters 10, 12 and 15 give
	/// chapter 12 the number 2.
	/// </summary>
	public int GetChapterNumber(ulong chapterId) {
		var targetChapter = GetChapter(chapterId);

		var worldId = targetChapter.WorldId () ?? 0;
		if (worldId <= 0) {
			return 1;
		}
			
		//DBから廃止フラグがあろうがなかろうが全部とってくる
		var chapters = ChaptersPeer.RetrieveByWorldId(worldId);
		chapters.Sort ((Chapters a, Chapters b) => {
			return a.Id().CompareTo(b.Id());
		});
		// FindIndex is 0-based, so adding 1 gives the number; an id missing from the list gives -1
		// + 1 = 0.
		var Idx = chapters.FindIndex (d => d.Id() == chapterId) + 1;
		return Idx;
	}

	/// <summary>
	/// The DisabledKeyEventChapter code is checked before the general error test, so that case goes
	/// to onQuestNotActiveError and not to onFail. On success the returned stock item and released
	/// chapter are merged into Model.User before onComplete runs.
	/// </summary>
	void ReleaseChapter(ulong chapterId, ulong itemId, Action onComplete, Action onQuestNotActiveError, Action<Stylish.Error> onFail) {
		Model.Api.Request (new ChapterReleaseCond (chapterId, itemId), (ApiManager.Response<ChapterReleaseBody.Body> response) => {
			if (ApiManager.IsErrorCode(response.Error, ErrorCode.DisabledKeyEventChapter)) {
				onQuestNotActiveError();
			} else if (response.Error != null) {
				onFail(response.Error);
			} else {
				var body = response.Body;
				Model.User.AddOrUpdateItemInventories(body.stock_item);
				Model.User.AddOrUpdatePlayerReleasedChapters(body.player_released_chapter);
				onComplete();
			}
		});
	}

	// アンロック試行
	public void TryUnlockChapter(ChapterInfo chapter, Action startProcess, Action endProcess, Action<ItemInventory, Action> confirm, Action onComplete, Action<Stylish.Error> onFail) {
		// At least one key item with the chapter's ChapterKeyId is required; otherwise onFail gets
		// a Warning naming the key type and chapter title, and neither confirm nor the request
		// runs.
		var itemInventory = Model.User.GetItemInventoryByItemId (chapter.ChapterKeyId);
		if (itemInventory == null || itemInventory.Count() < 1) {
			var itemName = NameHelper.GetKeyTypeName (chapter.ChapterKeyType);
			onFail (new Stylish.Warning (Localization.Format ("DIC_QUEST_EVENT_NOKEY_DIALOG_MESSAGE_FORMAT1", itemName), null, chapter.Title));
			return;
		}

		// 確認ダイアログで確定
		confirm (itemInventory, () => {
			// Nothing is sent unless the caller invokes the action passed to confirm. startProcess
			// runs before the request and each of the three outcomes calls endProcess before its
			// own callback, so the two always come in pairs once the request starts.
			startProcess();

			ReleaseChapter(chapter.ChapterId, chapter.ChapterKeyId, () => {
				endProcess();
				onComplete();
			}, () => {
				endProcess();
				// 規定の時間を超えたらクエストが無効になっているので文言を変えて再度エラーを投げる
				onFail(new Stylish.Warning (Localization.Get ("DIC_QUEST_EVENT_LOCKED_ERROR_DIALOG_MESSAGE"), null, chapter.Title));
			}, (Stylish.Error error) => {
				endProcess();
				onFail(error);
			});
		});
	}

	public Quests GetQuest(ulong questId) {
		return BaseQuestsPeer.RetrieveByPK(questId);
	}

	/// <summary>
	/// Only the key's presence matters: GetQuestInfo checks HasKey, so a stored key makes an
	/// uncleared quest stop counting as new. Save writes the preferences at once.
	/// </summary>
	public void SaveEnteredQuest(ulong questId) {
		PlayerPrefs.SetInt(CreateQuestPPKey(questId), 1);
		PlayerPrefs.Save();
	}
   
	/// <summary>
	/// The not-released check comes before the success flag, so that case goes only to
	/// questNotReleasedCallback. On failure the error code is parsed from the response body. On
	/// success a multi RoomSocket is opened, and both a socket open failure and an unpack exception
	/// are reported as (false, Unknown).
	/// </summary>
	public void RequestRoomsMulti(ulong quesrID, string title, MultiRoomTargetRoomType roomTargetType, Action<RoomSocket> onCompleteCallback, Action<bool, ErrorCode> onFailCallback, Action questNotReleasedCallback) {
		Model.Api.Request (new RoomsMultiCond(title, (ulong)roomTargetType, quesrID), (bool isSucceeded, bool isAppHandleError, HTTPResponse response) => {
			if (ApiManager.IsKeyQuestNotReleased(response)) {
				questNotReleasedCallback();
			} else if (!isSucceeded) {
				onFailCallback (isAppHandleError, ApiErrorBody.Body.GetCode(ApiManager.GetErrorBody(response)));
			} else {
				try {
					var body = (new ObjectPacker()).Unpack<RoomsMultiBody> (response.Data);
					var roomSocket = new RoomSocket (body, Model.User.Player.Id(), true);
					roomSocket.Open(() => onCompleteCallback(roomSocket), (bool isHandleError, Exception e) => {
						onFailCallback(false, ErrorCode.Unknown);
					});
				} catch (Exception) {
					onFailCallback(false, ErrorCode.Unknown);
				}
			}
		});
	}

     /// <summary>
     /// When the failure is app-handled, the body is not parsed and Unknown is passed; otherwise
     /// the code comes from the error body. A socket open failure forwards the socket's own handled
     /// flag. isMulti is handed to the RoomSocket.
     /// </summary>
     public void RequestRoomsJoin(ulong roomId, Action<RoomSocket> onCompleteCallback, Action<bool, ErrorCode> onFailCallback, bool isMulti = true) {
        Model.Api.Request(new RoomsJoinCond(roomId), (bool isSucceeded, bool isAppHandleError, HTTPResponse response) => {
            if (!isSucceeded) {
                if (isAppHandleError) {
                    onFailCallback(isAppHandleError, ErrorCode.Unknown);
                } else {
                    ErrorCode error = ApiErrorBody.Body.GetCode(ApiManager.GetErrorBody(response));
                    onFailCallback(isAppHandleError, error);
                }
            } else {
                try {
                    var body = (new ObjectPacker ()).Unpack<RoomsJoinBody> (response.Data);
                    var roomSocket = new RoomSocket (body, Model.User.Player.Id(), isMulti);
                    roomSocket.Open(() => onCompleteCallback(roomSocket), (bool isHandleError, Exception e) => {
                        onFailCallback(isHandleError, ErrorCode.Unknown);
                    });
                } catch (Exception) {
                    onFailCallback(false, ErrorCode.Unknown);
                }
            }
        });
    }

     /// <summary>
     /// On success the rooms array of the unpacked body is passed on as it is; this handler has no
     /// try/catch around the unpack.
     /// </summary>
     public void RequestRoomsSearch(ulong questId, Action<RoomsSearchBody.Room[]> onCompleteCallback, Action<bool> onFailCallback) {
        Model.Api.Request(new RoomsSearchCond(questId), (bool isSucceeded, bool isAppHandleError, HTTPResponse response) => {
            if (!isSucceeded) {
                onFailCallback(isAppHandleError);
            } else {
                var body = (new ObjectPacker ()).Unpack<RoomsSearchBody.Body> (response.Data);
                onCompleteCallback(body.rooms);
            }
        });
    }

    /// <summary>
    /// Calls the quest-filtered search with questId 0.
    /// </summary>
    public void RequestRoomsSearch(Action<RoomsSearchBody.Room[]> onCompleteCallback, Action<bool> onFailCallback) {
        RequestRoomsSearch(0, onCompleteCallback, onFailCallback);
    }
	
	/// <summary>
	/// The failure callback takes an Exception: an HTTP failure passes a new empty Exception, and
	/// onFailCallback is also handed straight to Open as the socket failure handler.
	/// SaveEnteredQuest runs only after the socket opens and before onCompleteCallback, so the
	/// quest stops showing as new once it is entered.
	/// </summary>
	public void RequestRoomsSolo(ulong questId, ulong friendId, Action<RoomSocket> onCompleteCallback, Action<bool, Exception> onFailCallback, Action questNotReleasedCallback) {
        Model.Api.Request(new RoomsSoloCond(questId, friendId), (bool isSucceeded, bool isAppHandleError, HTTPResponse response) => {
			if (ApiManager.IsKeyQuestNotReleased(response)) {
				questNotReleasedCallback();
			} else if (!isSucceeded) {
				onFailCallback (isAppHandleError, new Exception());
			} else {
				try {
					var body = (new ObjectPacker ()).Unpack<RoomsSoloBody> (response.Data);
					var roomSocket = new RoomSocket (body, Model.User.Player.Id(), false);
					roomSocket.Open (() => {
						SaveEnteredQuest(questId);
						onCompleteCallback (roomSocket);
					}, onFailCallback);
				} catch (Exception e) {
					onFailCallback (false, e);
				}
			}
		});
    }

    /// <summary>
    /// Follows RequestRoomsJoin's error handling, but sends the quest id and pass code and always
    /// opens the socket as multi.
    /// </summary>
    public void RequestPrivateRoomsJoin(ulong quesrID, string passCode, Action<RoomSocket> onCompleteCallback, Action<bool, ErrorCode> onFailCallback) {
        Model.Api.Request(new RoomsPrivateJoinCond(quesrID, passCode), (bool isSucceeded, bool isAppHandleError, HTTPResponse response) => {
            if (!isSucceeded) {
                if (isAppHandleError) {
                    onFailCallback(isAppHandleError, ErrorCode.Unknown);
                } else {
                    ErrorCode error = ApiErrorBody.Body.GetCode(ApiManager.GetErrorBody(response));
                    onFailCallback(isAppHandleError, error);
                }
            } else {
                try {
                    var body = (new ObjectPacker ()).Unpack<RoomsPrivateJoinBody> (response.Data);
                    var roomSocket = new RoomSocket (body, Model.User.Player.Id(), true);
                    roomSocket.Open(() => onCompleteCallback(roomSocket), (bool isHandled, Exception e) => {
                        onFailCallback(isHandled, ErrorCode.Unknown);
                    });
                } catch (Exception) {
                    onFailCallback(false, ErrorCode.Unknown);
                }
            }
        });
    }

    public void RequestPartnersSearch(ulong partyId, Action<PartnersSearchBody.Partner[]> onCompleteCallback, Action<bool> onFailCallback) {
        Model.Api.Request(new PartnersSearchCond(partyId), (bool isSucceeded, bool isAppHandleError, HTTPResponse response) => {
            if (!isSucceeded) {
                onFailCallback(isAppHandleError);
            } else {
                var body = (new ObjectPacker ()).Unpack<PartnersSearchBody.Body> (response.Data);
                onCompleteCallback(body.partners);                
            }
        });
    }

	/// <summary>
	/// On success the player is replaced and the quest results are merged in Model.User before
	/// onCompleteCallback runs.
	/// </summary>
	public void RequestScenarioQuestClear(ulong questId, Action onCompleteCallback, Action<bool> onFailCallback) {
		Model.Api.Request (new QuestClearCond (questId), (bool isSucceeded, bool isAppHandleError, HTTPResponse response) => {
			if (!isSucceeded) {
				onFailCallback(isAppHandleError);
			} else {
				var body = (new ObjectPacker()).Unpack<QuestClearBody.Body>(response.Data);
				Model.User.SetPlayer(body.player);
				Model.User.AddOrUpdateQuestResults(body.quest_results);
				onCompleteCallback();
			}
		});
	}

	/// <summary>
	/// Uses WorldId().Value, so the chapter must have a world id; it is an event chapter when its
	/// world type is EventSolo or EventMulti.
	/// </summary>
	public bool IsEventChapter(Chapters chapter) {
		var world = BaseWorldsPeer.RetrieveByPK (chapter.WorldId().Value);
		return world.WorldType() == (ulong)Worlds.Type.EventSolo
			|| world.WorldType () == (ulong)Worlds.Type.EventMulti;
	}

	// イベント開催中かどうかを判定
    public bool IsEventOpen(Chapters chapter) {
        int guerrillaEventCloseHour;
        return IsEventOpen(chapter, out guerrillaEventCloseHour);
    }

    /// <summary>
    /// The out value is set to 0 first, so it is always assigned, and it becomes nonzero only for
    /// an open guerrilla event. The chapter must be an event chapter with an EventChapters row
    /// whose period holds now. DayOfWeek and Guerrilla events also need an entry for today's JST
    /// weekday, and Guerrilla events need one for the current JST hour, whose CloseHour is
    /// returned. Other event types are open for their whole period.
    /// </summary>
    public bool IsEventOpen(Chapters chapter, out int guerrillaEventCloseHour) {
        guerrillaEventCloseHour = 0;
        if(!IsEventChapter(chapter)) {
			return false;
		}
			
		var eventChapter = EventChaptersPeer.RetrieveByChapterId(chapter.Id());
		if(eventChapter == null || (!Model.IsDuringPeriod(eventChapter.StartsAtDateTime(), eventChapter.EndsAtDateTime()))) {
			return false;
		}
		if(eventChapter.GetEventType() == EventChapters.EventTypeKindList.DayOfWeek || eventChapter.GetEventType() == EventChapters.EventTypeKindList.Guerrilla) {
			var weekday = eventChapter.GetDayOfWeekEvent(Model.Api.ServerTime.DayOfWeekInJst);
			if(weekday == null) {
				return false;
			}
			if (eventChapter.GetEventType() == EventChapters.EventTypeKindList.Guerrilla) {
				var hour = Model.Api.ServerTime.HourInJst;
				var guerrilla = eventChapter.GetGuerrillaEvent(hour);
				if(guerrilla == null) {
					return false;
				}
                guerrillaEventCloseHour = (int)guerrilla.CloseHour();
			}
		}
		return true;
	}

	// 任意のワールドのチャプター情報を取得
	public ChapterInfo[] GetChapterInfos(Worlds.Type worldType) {
		// Chapters are visited in ascending id order and each is inserted at the front, so the
		// list ends up newest first. Event chapters that are not open are skipped. In NormalSolo
		// and NormalMulti worlds the loop stops after the first uncleared chapter, which is still
		// included. Example: chapters 1, 2, 3 with only 1 cleared give [2, 1].
		var result = new List<ChapterInfo>();
		var world = WorldsPeer.RetrieveWorldByType (worldType, null);

		var chapters = ChaptersPeer.RetrieveByWorldId (world.Id());
		chapters.Sort ((Chapters a, Chapters b) => {
			return a.Id().CompareTo(b.Id());
		});
		foreach(var c in chapters) {
			// 未プレイ
			var isNew = IsChapterNew(c.Id());

			// 全モードのクエストクリアか
			var isCleard = IsChapterCleared(c.Id());

			// イベント用
			string eventBannerString = null;
			bool isKeyEvent = false;
			Items.KeyItemType? keyItemTypeOpt = null;
            ulong priority = 0;
			if (IsEventChapter (c)) {
				var eventChapter = EventChaptersPeer.RetrieveByChapterId (c.Id());
                int guerrillaEventCloseHour = 0;
				var isEventOpen = IsEventOpen(c, out guerrillaEventCloseHour);
				if(!isEventOpen) {
					continue;
				}

				eventBannerString = GetEventBannerString (eventChapter.GetEventType(), eventChapter.EndsAtDateTime(), c.Id(), guerrillaEventCloseHour);
				// True only for a Key-type event the player has not released yet.
				isKeyEvent = eventChapter.GetEventType () == EventChapters.EventTypeKindList.Key && !Model.User.IsChapterReleased (eventChapter.ChapterId());
				// A KeyItemChapters row supplies the key item type; without one keyItemTypeOpt
				// stays null.
				var keyChapter = KeyItemChaptersPeer.RetrieveByChapterID(c.Id());
				if (keyChapter != null) {
					keyItemTypeOpt = (Items.KeyItemType)keyChapter.ItemId();
				}
                priority = eventChapter.Priority();
			}
			// GetChapterNumber counts every chapter of the world, including skipped event chapters
			// and chapters past the stop point.
			var ci = new ChapterInfo(c.Id(), c.Name(), isNew, isCleard, GetChapterNumber(c.Id()), eventBannerString, isKeyEvent, priority, keyItemTypeOpt);
			result.Insert(0, ci);

			// チャンピオンクエストクリアしてなかったら次を返さない
			if(!isCleard && ((Worlds.Type)world.WorldType() == Worlds.Type.NormalSolo || (Worlds.Type)world.WorldType() == Worlds.Type.NormalMulti)) {
				break;
			}
		}
		// OrderByDescending is a stable sort, so chapters of equal priority, such as all non-event
		// chapters at 0, keep their newest-first order.
		return result.OrderByDescending (x => x.Priority).ToArray();
	}

	/// <summary>
	/// Quests go in ascending id order and each is inserted at the front, so the newest quest comes
	/// first. The loop stops after the first uncleared quest, which is still included.
	/// </summary>
	public QuestInfo[] GetQuestInfos(ulong chapterID) {
		var result = new List<QuestInfo>();

		var chapter = BaseChaptersPeer.RetrieveByPK(chapterID);
		var quests = QuestsPeer.RetrieveByChapterId (chapter.Id());
		quests.Sort ((Quests a, Quests b) => {
			return (int)(a.Id()-b.Id());
		});
		foreach(var q in quests) {
			var qi = GetQuestInfo(q);
			result.Insert(0, qi);

			// ボスクリアしてなかったら次を返さない
			if(!qi.isClear) {
				break;
			}
		}
		return result.ToArray();
	}

	/// <summary>
	/// The break only ends the inner loop, so every NormalMulti chapter adds its quests up to and
	/// including its first uncleared one. Because of the front insertion, the last chapter's quests
	/// come first.
	/// </summary>
	public QuestInfo[] GetNormalMultiQuestInfos() {
        var result = new List<QuestInfo>();

        var world = WorldsPeer.RetrieveWorldByType(Worlds.Type.NormalMulti);
        var chapters = ChaptersPeer.RetrieveByWorldId(world.Id());
        chapters.Sort ((Chapters a, Chapters b) => {
            return a.Id().CompareTo(b.Id());
        });
        foreach(var c in chapters) {
            var quests = QuestsPeer.RetrieveByChapterId (c.Id());
            quests.Sort ((Quests a, Quests b) => {
                return (int)(a.Id()-b.Id());
            });
            foreach(var q in quests) {
                var qi = GetQuestInfo(q);
                result.Insert(0, qi);

                // ボスクリアしてなかったら次を返さない
                if(!qi.isClear) {
                    break;
                }
            }
        }
        return result.ToArray();
    }
		
	/// <summary>
	/// Looks up the quest and the player's results for it, then uses the overload below.
	/// </summary>
	public QuestIncentiveInfo[] GetQuestIncentiveInfos(ulong questId, bool isOptional = false) {
		var quest = GetQuest(questId);
		var questResults = Model.User.GetQuestResults(questId);

		return GetQuestIncentiveInfos (quest, questResults, isOptional);
	}

	/// <summary>
	/// Null results count as an empty set. The chosen condition list (optional or basic) is sorted
	/// by id, and a condition is cleared when any result carries its id.
	/// </summary>
	public QuestIncentiveInfo[] GetQuestIncentiveInfos(Quests quest, QuestResults[] questResults, bool isOptional = false) {
		questResults = questResults ?? new QuestResults[0];

		var resultList = new List<QuestResults>(questResults);
		var incentiveConditions = isOptional ? quest.OptionalQuestIncentiveConditions : quest.BasicQuestIncentiveConditions;
		incentiveConditions.Sort((QuestIncentiveConditions a, QuestIncentiveConditions b) => {
			return a.Id().CompareTo(b.Id());
		});

		var result = new List<QuestIncentiveInfo>();
		for (var i = 0; i < incentiveConditions.Count; i++) {
			var isCleard = resultList.Find(d => d.QuestIncentiveConditionId() == incentiveConditions[i].Id()) != null;
			var qii = new QuestIncentiveInfo(incentiveConditions[i].Id(), incentiveConditions[i].Title(), isCleard);
			result.Add(qii);
		}
		return result.ToArray();
	}

	/// <summary>
	/// Compares counts only: with 2 basic and 1 optional condition, 3 or more results mean
	/// completed and 2 do not. Null or empty results always give false.
	/// </summary>
	public bool IsQuestCompleted(Quests quest, QuestResults[] questResults) {
		if (questResults == null || questResults.Length <= 0) {
			return false;
		}

		if (quest.BasicQuestIncentiveConditions.Count + quest.OptionalQuestIncentiveConditions.Count > questResults.Length) {
			return false;
		}

		return true;
	}

	public bool IsMultiQuest(ulong questId) {
		var q = GetQuest (questId);
		var worldType = GetWorldType(q);
		return worldType == Worlds.Type.NormalMulti || worldType == Worlds.Type.EventMulti;
	}

	/// <summary>
	/// Applies only to NormalSolo quests. True when the quest has the highest id in its chapter and
	/// the chapter does not have the highest id in its world. Example: with chapters 1, 2 and 3,
	/// the last quest of chapter 2 gives true and that of chapter 3 gives false.
	/// </summary>
	public bool IsLastQuestOfNotLastChapter(ulong questId){
		var q = GetQuest(questId);
		if (GetWorldType(q) != Worlds.Type.NormalSolo) {
			return false;
		}
		var ch = GetChapter(q.ChapterId());
		var quests = QuestsPeer.RetrieveByChapterId(ch.Id());
		quests.Sort ((Quests a, Quests b) => {
			return a.Id().CompareTo(b.Id());
		});
		var qIdx = quests.FindIndex(d => d.Id() == questId);
		if(qIdx<quests.Count-1) {
			return false;
		}
		var chapters = ChaptersPeer.RetrieveByWorldId((ulong)ch.WorldId());
		chapters.Sort ((Chapters a, Chapters b) => {
			return a.Id().CompareTo(b.Id());
		});
		var cIdx = chapters.FindIndex(d => d.Id() == ch.Id());

        return cIdx < chapters.Count-1;
	}

	/// <summary>
	/// isNew needs both no results and no PlayerPrefs key from SaveEnteredQuest. The join-condition
	/// text is filled only when the required power is above 1 and the world is not NormalSolo;
	/// otherwise it stays empty, while the raw power string is always passed.
	/// </summary>
	public QuestInfo GetQuestInfo(Quests quest) {
		var questResults = Model.User.GetQuestResults (quest.Id());

		var isNew = !IsQuestCleared(questResults) && !PlayerPrefs.HasKey(CreateQuestPPKey(quest.Id()));
		var isCleard = IsQuestCleared(questResults);
		var isCompleted = IsQuestCompleted(quest, questResults);
		var hasStamp = quest.HasStampIncentive;
		var basicQuestIncentiveInfo = GetQuestIncentiveInfos(quest, questResults);
		var optionalQuestIncentiveInfo = GetQuestIncentiveInfos(quest, questResults, true);
		string requiredTotalPowerString = string.Empty;
		if (quest.RequiredTotalPower () > 1 && GetWorldType(quest) != Worlds.Type.NormalSolo) {
			requiredTotalPowerString = Localization.Format ("DIC_QUEST_JOIN_CONDITION_FORMAT1", quest.RequiredTotalPower ());
		}

		return new QuestInfo (
			quest.Id(),
			quest.Name(),
			quest.RequiredTotalPower ().ToString(),
			isNew,
			isCleard,
			isCompleted,
			hasStamp,
			basicQuestIncentiveInfo,
			optionalQuestIncentiveInfo,
			quest.GetQuestType(),
			requiredTotalPowerString);
	}

	/// <summary>
	/// Goes from the quest to its chapter to the chapter's world, and needs a non-null world id.
	/// </summary>
	public Worlds.Type GetWorldType(Quests quest) {
		var chapter = BaseChaptersPeer.RetrieveByPK(quest.ChapterId());
		var world = BaseWorldsPeer.RetrieveByPK(chapter.WorldId().Value);
		return (Worlds.Type)world.WorldType();
	}

	/// <summary>
	/// A quest counts as cleared as soon as it has any result.
	/// </summary>
	bool IsQuestCleared(QuestResults[] questResults) {
		return questResults != null && questResults.Length > 0;
	}

	/// <summary>
	/// True when no quest in the chapter is cleared, including a chapter with no quests.
	/// </summary>
	bool IsChapterNew(ulong chapterId) {
		var qs = QuestsPeer.RetrieveByChapterId(chapterId);
		var cnt = 0;
		foreach(var q in qs) {
			var questResults = Model.User.GetQuestResults (q.Id());
			if(IsQuestCleared(questResults)) {
				cnt++;
			}
		}
		return cnt == 0;
	}

	/// <summary>
	/// True when every quest is cleared, so a chapter with no quests also counts as cleared.
	/// </summary>
	bool IsChapterCleared(ulong chapterId) {
		var qs = QuestsPeer.RetrieveByChapterId(chapterId);
		bool res = true;
		foreach(var q in qs) {
			var questResults = Model.User.GetQuestResults (q.Id());
			if(!IsQuestCleared(questResults)) {
				res = false;
				break;
			}
		}
		return res;
	}

	/// <summary>
	/// SaveEnteredQuest writes this key and GetQuestInfo reads it, so both must use this same
	/// format.
	/// </summary>
	string CreateQuestPPKey(ulong questId) {
		return string.Format("quest_{0}", questId);
	}

	/// <summary>
	/// Works out the seconds left for the event type, then maps them onto the label thresholds. The
	/// year, month and day come from today's JST date, for use by the day-of-week and guerrilla
	/// cut-offs.
	/// </summary>
	string GetEventBannerString(EventChapters.EventTypeKindList eventType, DateTime eventEndUtcTime, ulong chapterId, int guerrillaEventCloseHour = 0) {
		long remainingSeconds;

		int year = Model.Api.ServerTime.YearInJst;
		int month = Model.Api.ServerTime.MonthInJst;
		int day = Model.Api.ServerTime.DayInJst;
		switch (eventType) {
		case EventChapters.EventTypeKindList.StartEndTime:
		default:
			// StartEndTime and any unlisted type use only the event end.
			remainingSeconds = (long)(eventEndUtcTime - Model.Api.ServerTime.Now).TotalSeconds;
			break;
		case EventChapters.EventTypeKindList.DayOfWeek:
			// Takes the earlier of the event end and 23:59:59.999 JST today.
			remainingSeconds = Math.Min(
				(long)(eventEndUtcTime - Model.Api.ServerTime.Now).TotalSeconds,
				(long)(Model.Api.ServerTime.DateTimeInJst (year,month,day, 23, 59, 59, 999) - Model.Api.ServerTime.Now).TotalSeconds);
			break;
		case EventChapters.EventTypeKindList.Guerrilla:
                // Takes the earlier of the event end and one millisecond before CloseHour JST
                // today. Example: CloseHour 21 gives 20:59:59.999.
                remainingSeconds = Math.Min(
                    (long)(eventEndUtcTime - Model.Api.ServerTime.Now).TotalSeconds,
                    (long)(Model.Api.ServerTime.DateTimeInJst(year, month, day, guerrillaEventCloseHour-1, 59, 59, 999) - Model.Api.ServerTime.Now).TotalSeconds);

			break;
		case EventChapters.EventTypeKindList.Key:
			// A released key chapter counts down to the player's own release end; an unreleased
			// one returns the locked message at once and skips the thresholds.
			if (Model.User.IsChapterReleased (chapterId)) {
				var endAt = Model.User.PlayerReleasedChapters.Find(d => d.ChapterId() == chapterId).EndsAtDateTime();
				remainingSeconds = (long)(endAt - Model.Api.ServerTime.Now).TotalSeconds;
			} else {
				var keyChapter = KeyItemChaptersPeer.RetrieveByChapterID(chapterId);
				var keyType = (Items.KeyItemType)keyChapter.ItemId();
				return Localization.Format ("DIC_QUEST_EVENT_LOCKED_BANNER_MESSAGE_FORMAT1", NameHelper.GetKeyTypeName (keyType));
			}
			break;
		}

		// 30 days or more gives no banner (null). From 90000 s (25 hours) on, whole days are
		// shown, so 100000 s gives 1. From 3600 s on, hours are shown, so 89999 s gives 24. From
		// 60 s on, minutes are shown. Anything lower, including negative values, gives the
		// closing-soon text.
		if (remainingSeconds >= 2592000L) {
			return null;
		} else if (remainingSeconds >= 90000L) {
			return Localization.Format ("DIC_QUEST_EVENT_REMAINING_DAY_FORMAT1", remainingSeconds / 86400L);
		} else if (remainingSeconds >= 3600L) {
			return Localization.Format ("DIC_QUEST_EVENT_REMAINING_HOUR_FORMAT1", remainingSeconds / 3600L);
		} else if (remainingSeconds >= 60L) {
			return Localization.Format("DIC_QUEST_EVENT_REMAINING_MINUTE_FORMAT1", remainingSeconds / 60L);
		}
		return Localization.Get ("DIC_QUEST_EVENT_CLOSE_SOON");
	}

	public void RequestRooms(ulong roomId, Action<RoomsBody> onCompleteCallback, Action<bool> onFailCallback) {
        Model.Api.Request(new RoomsCond(roomId), (bool isSucceeded, bool isAppHandleError, HTTPResponse response) => {
            if (!isSucceeded) {
                onFailCallback(isAppHandleError);
            } else {
                var body = (new ObjectPacker ()).Unpack<RoomsBody> (response.Data);
                onCompleteCallback(body);
            }
        });
    }

    /// <summary>
    /// Passes null as the last PutRoomsCond argument. On failure the code is parsed from the error
    /// body even when the error is app-handled.
    /// </summary>
    public void RequestRoomsUpdate(ulong roomId, string title, ulong? quest_id, Action<RoomsBody> onCompleteCallback, Action<bool, ErrorCode> onFailCallback) {
        Model.Api.Request(new PutRoomsCond(roomId, title, quest_id, null), (bool isSucceeded, bool isAppHandleError, HTTPResponse response) => {
            if (!isSucceeded) {
                onFailCallback(isAppHandleError, ApiErrorBody.Body.GetCode(ApiManager.GetErrorBody(response)));
            } else {
                var body = (new ObjectPacker ()).Unpack<RoomsBody> (response.Data);
                onCompleteCallback(body);
            }
        });
    }

    #region マルチ設定
    const string ROOM_NAME_PP_KEY = "quest_model_room_name_pp_key";

    /// <summary>
    /// Returns the localized default name until a name is stored. The setter does not call
    /// PlayerPrefs.Save, unlike SaveEnteredQuest.
    /// </summary>
    public string MultiRoomName {
        get {
            return PlayerPrefs.GetString(ROOM_NAME_PP_KEY, Localization.Get ("DIC_ROOM_NAME_INPUT_DIALOG_DEFAULT_ROOM_NAME"));
        }
        set {
            PlayerPrefs.SetString(ROOM_NAME_PP_KEY, value);
        }
    }

    #endregion

    #region TuTorialConfig
    /// <summary>
    /// マルチクエストが表示できるかどうかを判定
    /// </summary>
    /// <returns><c>true</c>, if the multi quest can be displayed, <c>false</c> otherwise.</returns>
    public bool CanDisplayMultiQuest() {
        return Model.User.IsCleardTutorial(TutorialClearType.DisplayedMultiQuest);
    }
    #endregion
}
