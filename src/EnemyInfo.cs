/// <summary>
/// What beating a raid boss of one kind gives: clan experience and gems.
/// </summary>
public class EnemyInfo
{
    public int exp;
    public int gems;

    public EnemyInfo(int exp, int gems)
    {
        this.exp = exp;
        this.gems = gems;
    }
}
