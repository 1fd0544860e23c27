/// <summary>
/// The kinds of object that PoolCtrl keeps.
/// </summary>
public enum EntityType {
    Digit
}
