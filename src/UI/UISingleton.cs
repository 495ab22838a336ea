using UnityEngine;

namespace IFUI
{
    /* A window: a root object named after T under the UI root, a full-screen collider that
       blocks what lies below, and a Center anchor that the window's widgets hang on. */
    public class UISingleton<T> where T : UISingleton<T>, new()
    {
        private static T instance;
        public GameObject WindowParent;
        public GameObject Center;
        public BoxCollider BoxCollider;
        private int shown;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = new T();
                return instance;
            }
        }

        public bool IsActive { get; private set; }

        public Transform transform
        {
            get { return WindowParent.transform; }
        }

        protected virtual string RootName
        {
            get { return "UI Root"; }
        }

        /* A window that is open is built anew. */
        public void CreateUI()
        {
            DestoryUI();
            GameObject root = GameObject.Find(RootName) ?? new GameObject(RootName);
            WindowParent = new GameObject(typeof(T).Name);
            WindowParent.transform.parent = root.transform;
            BoxCollider = WindowParent.AddComponent<BoxCollider>();
            BoxCollider.size = new Vector3(1280, 720);
            Center = FUITool.AddEmptyObject(WindowParent, "Center");
            IsActive = true;
            shown++;
            OnCreateUI();
        }

        public void DestoryUI()
        {
            if (!IsActive)
                return;
            OnDestoryUI();
            Object.Destroy(WindowParent);
            Center = null;
            IsActive = false;
        }

        /* Closes this showing of the window after the seconds, unless it was shown again since. */
        protected void CloseAfter(float seconds)
        {
            iTimer.Delay(seconds, arg => { if ((int)arg == shown) DestoryUI(); }, shown);
        }

        protected virtual void OnCreateUI()
        {
        }

        protected virtual void OnDestoryUI()
        {
        }
    }

    /* A pop-up, kept under its own root above all windows. */
    public class ErrorSingleton<T> : UISingleton<T> where T : ErrorSingleton<T>, new()
    {
        protected override string RootName
        {
            get { return "UI Error Root"; }
        }
    }
}
