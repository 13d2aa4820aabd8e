// Stand-in for UTNotifications: it prints the local notifications it is asked to schedule or cancel.
namespace UTNotifications
{
    public class Manager
    {
        static Manager instance;
        public static Manager Instance => instance ??= new Manager();
        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id) =>
            UnityEngine.Debug.Log("notification: " + id + " in " + triggerInSeconds + " s: " + title + " - " + text);
        public void CancelNotification(int id) => UnityEngine.Debug.Log("notification: cancel " + id);
    }
}
