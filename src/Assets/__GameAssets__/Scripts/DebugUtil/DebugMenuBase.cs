public class DebugParams
{
}
