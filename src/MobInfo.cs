/*
 * What MobHandler generates for a kind of mob: its IDs and the drop table it hands to MobDrops.
 */
public class MobInfo
{
    public int mobID;
    public int behaviourID;
    public int spriteID;
    public ItemDrops dropTable;
}
