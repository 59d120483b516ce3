/*
 * Money change payload: newValue is oldValue plus change, e.g. 100 and -30 give 70.
 */
namespace NorviVan
{
    public struct MoneyChangeEvent
    {
        public long oldValue;
        public long newValue;

        public MoneyChangeEvent(long oldValue, long change)
        {
            this.oldValue = oldValue;
            this.newValue = oldValue + change;
        }
    }
}
