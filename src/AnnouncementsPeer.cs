/// <summary>
/// Empty subclass of BaseAnnouncementsPeer; everything it does comes from the base class.
/// </summary>
public class AnnouncementsPeer : BaseAnnouncementsPeer
{
}
