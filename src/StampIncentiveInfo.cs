/// <summary>
/// One stamp reward step of a quest: the stamp count that earns it and the present it gives. Its
/// four display flags start false and can be set freely afterwards.
/// </summary>
public class StampIncentiveInfo
{
    public ulong QuestID { get; private set; }
    public ulong Count { get; private set; }
    public PresentInfo Present { get; private set; }
    public bool IsCleared { get; set; }
    public bool IsNext { get; set; }
    public bool IsPostBattle { get; set; }
    public bool IsSelected { get; set; }

    public StampIncentiveInfo(ulong questID, ulong stampIncentiveCount, PresentInfo present)
    {
        QuestID = questID;
        Count = stampIncentiveCount;
        Present = present;
        IsCleared = false;
        IsNext = false;
        IsPostBattle = false;
        IsSelected = false;
    }
}
