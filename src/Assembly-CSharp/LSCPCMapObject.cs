/// <summary>
/// Saved form of the map object: parallel per-enemy index and count arrays, plus the supporter
/// index.
/// </summary>
public class LSCPCMapObject {
    public int[] enemyIndex = null;
    public int[] slowryCount = null;
    public int supporterIndex = 0;
}
