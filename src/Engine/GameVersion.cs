/*
 * Holds a four-part version number, parses it from a "main.sub.tiny.little" string and compares
 * two versions. Create builds an instance from text and Copy overwrites an existing one in place.
 * The > operator compares the parts in order from main to little, and < is built from > and
 * Equals.
 */
using Engine;
using System;
using UnityEngine;

namespace Engine
{  
#region [摘要]
//使用 : 游戏版本号
#endregion
public class GameVersion
{
    #region 字段和属性
    ///主版本号（重大）
    public int main = 0;
    ///子版本号（功能性）
    public int sub = 0;
    ///次版本号（修复性，相当于patch）
    public int tiny = 0;
    ///小版本号（热更新版本）
    public int little = 0;

    #endregion

    #region 公有方法

    ///GM内存修改写文件需要用到，其他地方请勿使用
    public GameVersion()
    {   
    }
    
    public int GetTiny()
    {
        return tiny;
    }
    
    public void Copy(GameVersion v)
    {   
        this.main = v.main;
        this.sub = v.sub;
        this.tiny = v.tiny;
        this.little = v.little;
    }
    
    public static GameVersion Create( string version )
    {
        GameVersion gv = new GameVersion();
        string[] strs = version.Split('.');
        if (strs.Length == 4)
        {
            gv.main = int.Parse( strs[0] );
            gv.sub = int.Parse( strs[1] );
            gv.tiny = int.Parse( strs[2] );
            gv.little = int.Parse( strs[3] );
        }
        return gv;
    }
    
    public override bool Equals(object obj)
    {
        GameVersion v = obj as GameVersion;
        return v != null && main == v.main && sub == v.sub && tiny == v.tiny && little == v.little;
    }
    
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    
    public override string ToString()
    {
        return ( main +  "." + sub + "." + tiny + "." + little );
    }
    #endregion

    #region 重载
    
    public static bool operator > ( GameVersion v0, GameVersion v1 )
    {
        if( v0.main > v1.main )
        {
            return true;
        }
        else if( v0.main < v1.main )
        {
            return false;
        }
        else
        {
            if( v0.sub > v1.sub )
            {
                return true;
            }
            else if( v0.sub < v1.sub )
            {
                return false;
            }
            else
            {
                if( v0.tiny > v1.tiny )
                {
                    return true;
                }
                else if( v0.tiny < v1.tiny )
                {
                    return false;
                }
                else
                {
                    if( v0.little > v1.little )
                    {
                        return true;
                    }
                    return false;
                }
            }
        }
    }
    
    public static bool operator < ( GameVersion v0, GameVersion v1 )
    {
        return !( v0 > v1 || v0.Equals( v1 ) );
    }
    
    #endregion
}
}
