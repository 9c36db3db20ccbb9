/*
 * Cycles through a list of option keys, showing the localized text for the current index and, when
 * addToggle is set, mirroring that index on one generated toggle per option. SetupList must run
 * before InitDefaultValue or the Next and Prev methods, since they index the options array and the
 * toggle list it fills. The registered callback receives each index chosen through Next or Prev.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

public class OptionGroupList : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI textField;
    [SerializeField] private ToggleGroup toogleGroup;
    [SerializeField] private Toggle templateToogle;
    [SerializeField] private Action<int> onValueChanged; //value changed event
    [SerializeField] private bool addToggle = true;

    private int currentValue; // 当前 语言 下标
    public int CurrentValue { get => currentValue; set => currentValue = value; }

    private List<Toggle> optionToggle = new List<Toggle>();

    private string[] options;

    /// <summary>
    /// 根据给定的 options 列表，填充不同的 toggle
    /// </summary>
    /// <param name="list"></param>
    public void SetupList(string[] list)
    {
        options = list;

        if (addToggle)
        {
            optionToggle.Clear();
            // Children whose names start with an asterisk are kept; all others are destroyed
            // before the new toggles are made.
            ClearChildren();

            /// 为每个语言选项添加一个没有图标的Toggle
            for (int i = 0; i < options.Length; ++i)
            {
                var toggle = Instantiate(templateToogle);
                toggle.transform.SetParent(toogleGroup.transform, false);
                toggle.name = list[i];
                toggle.gameObject.SetActive(true);
                optionToggle.Add(toggle);
            }
        }
    }

    /// <summary>
    /// 初始化选项
    /// </summary>
    /// <param name="value"></param>
    public void InitDefaultValue(int value)
    {
        currentValue = value;

        // An index of -1 is treated as the first option.
        if (currentValue == -1) currentValue = 0;

        // 在初始化时设置 Toggle，不应当触发事件
        if (addToggle) optionToggle[currentValue].SetIsOnWithoutNotify(true);
        UpdateText();
    }

    /// <summary>
    /// 设置选项改变的监听事件
    /// </summary>
    /// <param name="callback"></param>
    public void SetupCallback(Action<int> callback)
    {
        onValueChanged = callback;
    }

    /// <summary>
    /// 切换到下一个选项
    /// </summary>
    public void NextOption()
    {
        currentValue++;
        // Wraps around, e.g. with three options index 2 steps to 0.
        if (currentValue >= options.Length)
            currentValue = 0;
        UpdateText();

        if (addToggle)
            optionToggle[currentValue].isOn = true;

        onValueChanged?.Invoke(currentValue);
    }
    /// <summary>
    /// 切换到上一个选项
    /// </summary>
    public void PrevOption()
    {
        currentValue--;
        if (currentValue < 0)
            currentValue = options.Length - 1;
        UpdateText();

        if (addToggle)
            optionToggle[currentValue].isOn = true;

        onValueChanged?.Invoke(currentValue);
    }

    public void SetText(string text)
    {
        textField.text = text;
    }

    private void UpdateText()
    {
        // The option string serves as the localization key for the label.
        textField.text = LocalizationManager.Inst.GetLocalizedValue(options[currentValue]);
    }

    /// <summary>
    /// 清除 Toggle Group 下默认的设置项，保留 "all" 选项
    /// </summary>
    private void ClearChildren()
    {
        for (int i = 0; i < toogleGroup.transform.childCount; ++i)
        {
            Transform child = toogleGroup.transform.GetChild(i);
            if (!child.name.StartsWith("*"))
                Destroy(child.gameObject);
        }
    }
}
