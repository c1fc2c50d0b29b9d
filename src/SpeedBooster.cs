public class SpeedBooster : pickUpItem
{
}
