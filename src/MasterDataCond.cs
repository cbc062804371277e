/*
 * Builds a GET for master_data and passes false as the third base argument, where most requests
 * here pass true.
 */
using BestHTTP;

public class MasterDataCond : BaseCond
{
    public MasterDataCond() : base(HTTPMethods.Get, "master_data", false)
    {
    }
}
