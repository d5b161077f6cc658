/*
 * Enemy kinds with explicit values; None is 0 and Bastard sits apart at 256.
 */
namespace com.alremex.jbj
{
    public enum EnemyTypes
    {
        None = 0,
        Minion = 1,
        Assassin = 2,
        Bomber = 3,
        Mother = 4,
        Bodyguard = 5,

        Bastard = 256
    }
}
