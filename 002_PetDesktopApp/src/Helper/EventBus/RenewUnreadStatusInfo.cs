/*
 * Holder of two unread flags, role and task, both false until set.
 */
namespace PetDesktopApp.Helper.EventBus
{
    public class RenewUnreadStatusInfo
    {
        private bool roleUnread = false;
        public bool RoleUnread { get { return roleUnread; } set { roleUnread = value; } }
        bool taskUnread = false;
        public bool TaskUnread { get { return taskUnread; } set { taskUnread = value; } }
    }
}
