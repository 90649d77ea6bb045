/*
 * Rules that subclasses can also configure through Configure.
 */
namespace ZenLibrary.RuleBase
{
    public abstract class ConfigurableRule : Rule
    {
        public abstract void Configure();
    }
}
