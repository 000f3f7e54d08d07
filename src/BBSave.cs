/*
 * Bmob table record with one integer field, a, which is read and written under the key "a" after
 * the base fields.
 */
using UnityEngine;
using cn.bmob.io;
using cn.bmob.api;

public class BBSave : BmobTable
{
    private string fTable;
    
    public BBSave() { }

    public BBSave(string fTable) {
        this.fTable = fTable;
    }

    public BmobInt a { set; get; }




    /// <summary>
    /// A table name given to the constructor replaces the base one; with the parameterless
    /// constructor fTable stays null and the base name is used.
    /// </summary>
    public override string table
    {
        get
        {
            if (fTable != null)
            {
                return fTable;
            }
            return base.table;
        }
    }

    public override void readFields(BmobInput input)
    {
        base.readFields(input);

        this.a = input.getInt("a");
    }

    public override void write(BmobOutput output, bool all)
    {
        base.write(output, all);
        output.Put("a", a);
    }
}
