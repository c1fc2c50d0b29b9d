public class coinController : pickUpItem
{
}
