/// <summary>
/// The body of a dragon: besides the common poses it rears up to breathe its ranged attacks.
/// </summary>
public class BodyAnimationDragon : BodyAnimation
{
    public void AttackRanged()
    {
        _animator.Play("attack_ranged", 0, 0f);
    }
}
