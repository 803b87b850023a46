// Jobs 24-32: formation drag and drop, chat links, faces and html text, animations, tweeners from a
// template, animation-event effects, the sprite animation test screen, the camera and the debug panel.
using System;
using UnityEngine;
using Xunit;

public class WidgetTests
{
    // Lua recorders: R("name") gives a function that appends "name,arg1,arg2..." to rec.
    const string Recorder = @"rec = {}
function R(n) return function(...)
  local t = {n}
  for i = 1, select('#', ...) do t[#t + 1] = (tostring((select(i, ...))):gsub(' %(UnityEngine.GameObject%)?: %d+', '')) end
  rec[#rec + 1] = table.concat(t, ',')
end end";

    static object[] Lua(string code)
    {
        return LuaManager.instance.DoString(code);
    }

    static string Recorded()
    {
        return (string)Lua("local s = table.concat(rec, ';') rec = {} return s")[0];
    }

    static GameObject UI()
    {
        TestScene.Reset();
        return GameObject.Find("UI Root");
    }

    static GameObject Child(GameObject parent, string name, float x, float y, float z, params Type[] types)
    {
        GameObject go = NGUITools.AddChild(parent);
        go.name = name;
        go.transform.localPosition = new Vector3(x, y, z);
        foreach (Type type in types) go.AddComponent(type);
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box != null) box.size = new Vector3(100, 100, 0);
        return go;
    }

    // Screen point over a UI position (the UI camera maps one UI unit to one pixel at 1280x720).
    static void MouseAt(float x, float y)
    {
        Input.mousePosition = new Vector3(640 + x, 360 + y, 0);
    }

    static void Drag(GameObject item, float toX, float toY)
    {
        item.SendMessage("OnDragStart");
        PlayerLoop.RunFrame();
        Vector3 from = item.transform.root.InverseTransformPoint(item.transform.position);
        item.SendMessage("OnDrag", new Vector2(toX - from.x, toY - from.y));
        MouseAt(toX, toY);
        item.SendMessage("OnDragEnd");
    }

    static void NoException()
    {
        Assert.DoesNotContain(Debug.logged, l => l.Contains("Exception"));
    }

    // Slot "bottomN" (a drop target) holding its head "headFrame", the item dragged.
    static GameObject Slot(GameObject root, int order, float x)
    {
        GameObject slot = Child(root, "bottom" + order, x, 0, 1, typeof(BoxCollider));
        GameObject head = Child(slot, "headFrame", 0, 0, -1, typeof(UIPanel), typeof(BoxCollider), typeof(EmbattleNewDragDropItem));
        Child(Child(head, "txt_headName", 0, 0, 0), "blackland", 0, 0, 0);
        EmbattleNewDragDropItem item = head.GetComponent<EmbattleNewDragDropItem>();
        item.dragName = "EmbattleNewDragDropItem";
        item.orderId = order;
        head.GetComponent<UIPanel>().depth = order;
        return head;
    }

    [Fact]
    public void FormationDragSwapsTakesOutAndSnapsBackThroughLua()
    {
        GameObject root = UI();
        Lua(Recorder + @"
canDrag = true
EmbattleBottomPanel = { SetDownEmbSprite = R('down'), SetOtherBottomAlpha = R('alpha'), SetAllBottomState = R('all'),
  SwapOrder = R('swap'), DownEmbattle = R('out'), DetectBottom = R('detect'), JudgeIfCanDragDrop = function() return canDrag end }");
        GameObject one = Slot(root, 1, -300), two = Slot(root, 2, 0);
        Child(root, "sprite_downEmb", 300, 0, 0, typeof(BoxCollider));
        PlayerLoop.RunFrame();

        Drag(one, 300, 0);
        Assert.Equal("down,true,1;alpha,1,true;detect,headFrame,1;alpha,1,false;out,1;down,false,1", Recorded());
        Assert.Equal(new Vector3(0, 0, -1), one.transform.localPosition);
        Assert.Equal(1, one.GetComponent<UIPanel>().depth);

        Drag(one, 0, 0);
        Assert.EndsWith("swap,1,2;down,false,1", Recorded());

        Drag(one, 0, 300);
        Assert.EndsWith("alpha,1,false;down,false,1", Recorded());
        Assert.Equal(new Vector3(0, 0, -1), one.transform.localPosition);

        Lua("canDrag = false");
        Drag(two, -300, 0);
        Assert.EndsWith("alpha,2,false;down,false,2;all", Recorded());
        NoException();
    }

    [Fact]
    public void FightFormationSwapsThroughLuaAndDropOnNothingOrLuaNoLeavesOrder()
    {
        GameObject root = UI();
        Lua(Recorder + @"
canDrag = true
FightingEmbattlePanel = { SetDownEmbSprite = R('down'), SwapOrder = R('swap'), JudgeIfCanDragDrop = function() return canDrag end }");
        GameObject[] items = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            items[i] = Child(root, "model" + i, i * 200, 0, 0, typeof(BoxCollider), typeof(FightEmbattleDragDropItem));
            items[i].GetComponent<FightEmbattleDragDropItem>().dragName = "FightEmbattleModel";
            items[i].GetComponent<FightEmbattleDragDropItem>().orderId = i + 5;
        }
        PlayerLoop.RunFrame();

        Drag(items[0], 200, 0);
        Assert.Equal("down,true,5;swap,5,6;down,false,5", Recorded());
        Assert.Equal(Vector3.zero, items[0].transform.localPosition);

        Drag(items[0], 0, 300);
        Assert.Equal("down,true,5", Recorded());
        Assert.Equal(Vector3.zero, items[0].transform.localPosition);

        Lua("canDrag = false");
        Drag(items[1], 0, 0);
        Assert.Equal("down,true,6;down,false,6", Recorded());
        NoException();
    }
}
