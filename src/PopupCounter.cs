/*
 * Counts open pop-up windows in one static counter guarded by a lock. MainWindow increments it for
 * each new pop-up, decrements it on the pop-up's FormClosed, and reads it to choose which exit
 * dialog to show.
 */
namespace SimViewerBrowser
{
    class PopupCounter
    {
        private static int popUpCount = 0;
        private static readonly object popUpLock = new object();
        public static int getCount()
        {
            lock (popUpLock)
            {
                return popUpCount;
            }
        }

        public static void increment()
        {
            lock (popUpLock) { 
                popUpCount++;
            }
        }
        public static void decrement()
        {
            lock (popUpLock)
            {
                popUpCount--;
            }
        }
    }
}
