/*
 * Enforces a cooldown after each click, both for plain GameObjects and for UI Buttons. All timing
 * uses realtimeSinceStartup, so time scaling does not stretch it. Click registers an entry and
 * reports whether the click may proceed. A repeating timer registered by Init calls Update, which
 * polls each entry and retires the finished ones. Button entries also switch the Button's
 * interactable off and back on, while GameObject entries only make repeat Click calls return
 * false. Clear unregisters the timer again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ButtonCoolTimerManager
{
    private List<GameObjectData> goList = new List<GameObjectData>();
    private List<GameObjectData> removeGoList = new List<GameObjectData>();
    private List<ButtonData> buttonList = new List<ButtonData>();
    private List<ButtonData> removeButtonList = new List<ButtonData>();

    public void Init()
    {
        TimerManager.AddTimerRepeat("ButtonCoolTimerManager", 0, Update);
    }

    public void Clear()
    {
        ReleaseCoolingButtons();
        goList.Clear();
        removeGoList.Clear();
        buttonList.Clear();
        removeButtonList.Clear();
        TimerManager.Destroy("ButtonCoolTimerManager");
    }


    /// <summary>
    /// 按钮进入冷却
    /// </summary>
    public bool Click(GameObject go, float cool)
    {
        if (go == null)
        {
            return false;
        }
        // A second Click on an object already in the list returns false and leaves the original
        // cooldown unchanged. An entry that finished this tick is still listed, so it blocks for
        // one more tick.
        int count = goList.Count;
        if (count <= 0)
        {
            goList.Add(new GameObjectData(go, cool));
            return true;
        }
        for (int i = 0; i < count; i++)
        {
            if (goList[i] != null && goList[i].Equals(go))
            {
                return false;
            }
        }
        goList.Add(new GameObjectData(go, cool));
        return true;
    }

    /// <summary>
    /// 按钮进入冷却
    /// </summary>
    public bool Click(Button button, float cool)
    {
        if (button == null)
        {
            return false;
        }
        int count = buttonList.Count;
        if (count <= 0)
        {
            button.interactable = false;
            buttonList.Add(new ButtonData(button, cool));
            return true;
        }
        for (int i = 0; i < count; i++)
        {
            if (buttonList[i] != null && buttonList[i].Equals(button))
            {
                return false;
            }
        }
        button.interactable = false;
        buttonList.Add(new ButtonData(button, cool));
        return true;
    }


    /// <summary>
    /// Finished entries are collected during one tick and removed at the start of the next, so a
    /// list is never changed while it is being iterated.
    /// </summary>
    private void Update(params object[] args)
    {
        int removeCount = removeGoList.Count;
        if (removeCount > 0)
        {
            for (int i = 0; i < removeCount; i++)
            {
                goList.Remove(removeGoList[i]);
            }
            removeGoList.Clear();
        }
        int count = goList.Count;
        if (count > 0)
        {
            // Example: a click at 10.0 with cool 2 polls false at 11.9 and true at 12.0, and the
            // entry is dropped on the following tick.
            for (int i = 0; i < count; i++)
            {
                if (goList[i].Update())
                {
                    removeGoList.Add(goList[i]);
                }
            }
        }

        int removeButtonCount = removeButtonList.Count;
        if (removeButtonCount > 0)
        {
            for (int i = 0; i < removeButtonCount; i++)
            {
                buttonList.Remove(removeButtonList[i]);
            }
            removeButtonList.Clear();
        }
        int buttonCount = buttonList.Count;
        if (buttonCount > 0)
        {
            for (int i = 0; i < buttonCount; i++)
            {
                if (buttonList[i].Update())
                {
                    removeButtonList.Add(buttonList[i]);
                }
            }
        }
    }

    /// <summary>
    /// Only GameObject entries are searched. Zeroing the cooldown makes the next Update finish the
    /// entry.
    /// </summary>
    public void RemoveButtonCD(GameObject btnGameObject)
    {
        int count = goList.Count;
        for (int i = 0; i < count; i++)
        {
            if (goList[i] != null && goList[i].Equals(btnGameObject))
            {
                goList[i].SetCoolTimer();
                break;
            }
        }
    }

    /// <summary>
    /// Both this and Clear set interactable back on buttons still cooling; this one leaves the
    /// timer running.
    /// </summary>
    public void ClearAllCoolTimer()
    {
        ReleaseCoolingButtons();
        goList.Clear();
        removeGoList.Clear();
        buttonList.Clear();
        removeButtonList.Clear();
    }

    private void ReleaseCoolingButtons()
    {
        // Zeroing the cooldown and polling at once makes ButtonData.Update restore interactable
        // before the list is dropped. Entries whose Button was destroyed just report finished.
        for (int i = 0; i < buttonList.Count; i++)
        {
            if (buttonList[i] != null)
            {
                buttonList[i].SetCoolTimer();
                buttonList[i].Update();
            }
        }
    }

    public class GameObjectData
    {
        private float clickPoint;
        private float coolTimer;
        private GameObject button;

        public GameObjectData(GameObject go, float cool)
        {
            clickPoint = Time.realtimeSinceStartup;
            button = go;
            coolTimer = cool;
        }

        ~GameObjectData()
        {
            button = null;
        }

        /// <summary>
        /// Comparing against a destroyed object returns false, so a dead entry never blocks a new
        /// Click.
        /// </summary>
        public bool Equals(GameObject go)
        {
            if (button == null)
            {
                return false;
            }
            return go == button;
        }

        /// <summary>
        /// Returns true when the object has been destroyed, which Unity's null check reports, or
        /// when the cooldown has elapsed. It has no side effects, so calling it again is harmless.
        /// </summary>
        public bool Update()
        {
            if (button == null)
            {
                return true;
            }
            if (Time.realtimeSinceStartup - clickPoint >= coolTimer)
            {
                return true;
            }
            return false;
        }

        public void SetCoolTimer(float newTimer = 0)
        {
            coolTimer = newTimer;
        }
    }

    public class ButtonData
    {
        private float clickPoint;
        private float coolTimer;
        private Button button;

        public ButtonData(Button go, float cool)
        {
            clickPoint = Time.realtimeSinceStartup;
            button = go;
            coolTimer = cool;
        }

        ~ButtonData()
        {
            button = null;
        }

        public bool Equals(Button go)
        {
            if (button == null)
            {
                return false;
            }
            return go == button;
        }

        /// <summary>
        /// Follows the same rule as GameObjectData.Update, but reaching the end of the cooldown
        /// also makes the Button interactable again.
        /// </summary>
        public bool Update()
        {
            if (button == null)
            {
                return true;
            }
            if (Time.realtimeSinceStartup - clickPoint >= coolTimer)
            {
                button.interactable = true;
                return true;
            }
            return false;
        }

        public void SetCoolTimer(float newTimer = 0)
        {
            coolTimer = newTimer;
        }
    }
}
