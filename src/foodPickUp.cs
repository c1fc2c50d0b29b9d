public class foodPickUp : pickUpItem
{
    public bool isMoveToPlayer;
}
