/// <summary>
/// Wraps one received present from a present list response: its id, its creation time, and a typed
/// PresentInfo built by PresentInfo.Create.
/// </summary>
public class PlayerPresentInfo
{
    public ulong Id { get; private set; }
    public long CreatedAt { get; private set; }
    public PresentInfo Present { get; private set; }

    public PlayerPresentInfo(PresentListBody.PlayerPresent response)
    {
        Id = response.player_present_id;
        CreatedAt = response.created_at;
        Present = PresentInfo.Create(response.present);
    }
}
