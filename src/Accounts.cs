/// <summary>
/// Skeleton subclass for representing a row from the 'accounts' table.
///
///  端末に保存しているユーザーデータ
/// </summary>
public class Accounts : BaseAccounts
{
}
