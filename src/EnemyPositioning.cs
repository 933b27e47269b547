/// <summary>
/// Positioning modes an enemy can use: nearest spot, retreat, or cautious retreat.
/// </summary>
public enum EnemyPositioning
{
    Nearest,
    Retreat,
    CautiousRetreat
}
