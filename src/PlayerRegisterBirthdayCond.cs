/*
 * Builds a PUT to players/register_birthday that sends the year and month as strings; no day is
 * sent.
 */
using BestHTTP;

public class PlayerRegisterBirthdayCond : BaseCond
{
    public PlayerRegisterBirthdayCond(int year, int month) : base(HTTPMethods.Put, "players/register_birthday", true)
    {
        AddParam("year", year.ToString());
        AddParam("month", month.ToString());
    }
}
