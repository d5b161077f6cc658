/*
 * Contract for items that are bought up through levels. It exposes the name, level, locked and
 * fully-upgraded state, cost and icon, plus indexed stats with their current and next values.
 */
using com.alremex.meat;

namespace com.alremex.jbj
{
    public interface IUpgradeable
    {
        void Upgrade();

        int StatCount
        {
            get;
        }

        int VisibleStatCount
        {
            get;
        }

        string Name
        {
            get;
        }

        int Level
        {
            get;
        }

        bool IsFullyUpgraded
        {
            get;
        }

        bool Locked
        {
            get;
        }

        /// <summary>
        /// Stats are read by index, and VisibleStatCount and StatVisibility let some stats be
        /// hidden.
        /// </summary>
        string StatName(int index);
        int StatValue(int index);
        bool StatVisibility(int index);
        int StatNextValue(int index);

        int UpgradeCost
        {
            get;
        }

        Drawable UpgradeIcon
        {
            get;
        }
    }
}
