/*
 * Evaluates a postfix token list to a float. Literals and operators go through a stack, and any
 * other token is a property name. A name with a prefix such as s_ is read from the character or
 * Property bound to that prefix, and a bare name is read from Property.WorldPropertys. When the
 * tokens contain =, the value reached at = is written to the property named by the last token and
 * returned. Bindings made with BandPrefix stay on the instance between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public class RPN {
    /// <summary>
    /// 逆波兰式元素
    /// </summary>
    private readonly string[] rpnStr;

    /// <summary>
    /// 是否有等号，影响到计算结果是改变速度临时变量还是char数据，或者是世界变量
    /// </summary>
    public readonly bool hasEql;

    /// <summary>
    /// 角色前缀逻辑
    /// </summary>
    private readonly Dictionary<string, ICharacter> dic_character = new Dictionary<string, ICharacter>();

    /// <summary>
    /// 属性前缀逻辑
    /// </summary>
    private readonly Dictionary<string, Property> dic_property = new Dictionary<string, Property>();


    public RPN(string[] rpnStr) {
        this.rpnStr = rpnStr;
        // Excute uses this to choose the inc flag: it passes true only when no = is present, while
        // the ExcuteInc overloads always pass false.
        hasEql = rpnStr.Any(s => s == "=");
    }


    /// <summary>
    /// 直接执行的快捷方式
    /// </summary>
    public static float Excute(string[] rpnStr, ICharacter s, ICharacter t=null) {
        // Each call builds a new instance, so no bindings carry over.
        var rpn = new RPN(rpnStr);
        return rpn.Excute(s, t);
    }

    /// <summary>
    /// 直接执行的快捷方式
    /// </summary>
    public static float Excute(string[] rpnStr, Property s) {
        var rpn = new RPN(rpnStr);
        return rpn.Excute(s);
    }

    /// <summary>
    ///  计算一波，修改临时变量或者角色、世界属性，需要绑定
    ///  inc 是否增量计算 只增量计算速度，动画播完时才真正设置属性
    /// </summary>
    public float Excute() {
        return Calculate(!hasEql);
    }

    public float Excute(Property s) {
        BandPrefix("s", s);
        return Calculate(!hasEql);
    }
    public float Excute(ICharacter s, ICharacter t=null) {
        // A null t leaves any earlier t binding in place rather than clearing it.
        BandPrefix("s", s);
        if(t != null)
            BandPrefix("t", t);
        return Calculate(!hasEql);
    }

    public float ExcuteInc() {
        return Calculate(false);
    }
    public float ExcuteInc(Property s) {
        BandPrefix("s", s);
        return Calculate(false);
    }
    public float ExcuteInc(ICharacter s, ICharacter t=null) {
        BandPrefix("s", s);
        if (t != null)
            BandPrefix("t", t);
        return Calculate(false);
    }

    /// <summary>
    /// 绑定角色
    /// </summary>
    public void BandPrefix(string str, ICharacter cha) {
        if(dic_character.ContainsKey(str))
            dic_character[str] = cha;
        else
            dic_character.Add(str, cha);
    }

    /// <summary>
    /// 绑定属性
    /// </summary>
    public void BandPrefix(string str, Property pro) {
        if (dic_property.ContainsKey(str))
            dic_property[str] = pro;
        else
            dic_property.Add(str, pro);
    }



    /// <summary>
    /// 栈，存数字，遇到数字就压栈，遇到运算符就弹两个数字出来进行操作，把操作结果再压栈
    /// </summary>
    private readonly Stack<float> numStack = new Stack<float>();

    /// <summary>
    /// inc 是否增量计算 只增量计算速度，动画播完时才真正设置属性
    /// </summary>
    private float Calculate(bool inc) {
        // numStack is a field: it starts empty on each call, so an exception partway through
        // leaves nothing for the next one.
        numStack.Clear();
        foreach (string rpn in rpnStr) {
            int interpret = Judg(rpn);
            if (interpret == 0) {
                if (rpn == "=") {
                    if (numStack.Count > 1) {
                        throw new RPNException("逆波兰式计算有问题");
                    }
                    float value = numStack.Pop();
                    // Tokens after = are never evaluated, and the last token only names the
                    // target, so ["s_atk","2","*","=","t_hp"] with s atk 5 writes 10 to t hp and
                    // returns 10.
                    SetPro(rpnStr[rpnStr.Length - 1], value);
                    return value;
                }
                // x is the top of the stack and y the one below it, so the tokens 10 4 - give 10 -
                // 4 = 6, and 8 2 / gives 4.
                float x = numStack.Pop();
                float y = numStack.Pop();
                switch (rpn) {
                    case "+":
                        numStack.Push(y + x);
                        break;
                    case "-":
                        numStack.Push(y - x);
                        break;
                    case "*":
                        numStack.Push(y * x);
                        break;
                    case "/":
                        numStack.Push(y / x);
                        break;
                }
            }
            else if (interpret == 1) {
                numStack.Push(GetNum(rpn));
            }
            else if (interpret == 2) {
                numStack.Push(GetPro(rpn, inc));
            }
        }
        if (numStack.Count > 1) {
            throw new RPNException("逆波兰式计算有问题");
        }
        return numStack.Pop();
    }

    private int Judg(string d) {
        if (d == "=" || d == "+" || d == "-" || d == "*" || d == "/") {
            return 0;
        }
        // Only an optional minus, digits and an optional fraction count as a number, so 3, -3 and
        // 2.5 are literals while .5 or +3 fall through to property lookup.
        if (Regex.IsMatch(d, @"^(-?\d+)(\.\d+)?$")) {
            return 1;
        }
        return 2;
    }

    private float GetNum(string n) {
        return float.Parse(n);
    }

    private float GetPro(string str, bool inc) {
        int i;
        // A leading sign on a name negates or keeps the looked-up value: -s_atk with atk 7 pushes
        // -7.
        if (str[0] == '-') {
            i = -1;
            str = str.Substring(1);
        }
        else if (str[0] == '+') {
            i = 1;
            str = str.Substring(1);
        }
        else {
            i = 1;
        }
        var rx = new Regex(@"^\w+_"); 
        // Because \w also matches _, the prefix runs to the last underscore; s_nhp splits into s
        // and nhp.
        if (rx.IsMatch(str)) {
            string prefix = rx.Match(str).Value;
            string pre_t = prefix.Substring(0, prefix.Length - 1);
            string prop_t = str.Substring(prefix.Length);
            // A bound character wins over a bound Property with the same prefix, and a prefix with
            // neither bound reads as 0.
            if (dic_character.ContainsKey(pre_t) && dic_character[pre_t] != null) {
                return dic_character[pre_t].GetProperty(prop_t, inc) * i;
            }
            if (dic_property.ContainsKey(pre_t) && dic_property[pre_t] != null) {
                return dic_property[pre_t][prop_t] * i;
            }
            return 0;
        }
        else {
            return Property.WorldPropertys[str] * i;
        }
    }

    private void SetPro(string t, float value) {
        var rx = new Regex(@"^\w+_");
        if (rx.IsMatch(t)) {
            string prefix = rx.Match(t).Value;
            string pre_t = prefix.Replace("_", string.Empty);
            string prop_t = t.Replace(prefix, string.Empty);
            if (dic_character.ContainsKey(pre_t) && dic_character[pre_t] != null) {
                // Writes to a character pass false as the third SetProperty argument; a prefix
                // with nothing bound is not written anywhere.
                dic_character[pre_t].SetProperty(prop_t,value,false);
            }
            else if (dic_property.ContainsKey(pre_t) && dic_property[pre_t] != null) {
                dic_property[pre_t][prop_t]=value;
            }
        }
        else {
            Property.WorldPropertys[t] = value;
        }
    }
}


/// <summary>
/// Thrown by Calculate when more than one value is left on the stack.
/// </summary>
public class RPNException:Exception {
    public RPNException() {
        
    }

    public RPNException(string msg) : base(msg) {
    }
}
