/*
 * Abstract base for interpreter values, holding the shared access level and literal flag that
 * subclasses copy in CopyTo.
 */
using System;

namespace PSN;

using DALVEREX.Genamo;

public abstract class TAny : ICloneable
{
    public abstract void Exec(ExecutionContext ps);
    protected TAny() {}

    private AccessType access;
    public abstract object Clone();

    public abstract   string TypeString   { get; }

    /// <summary>
    /// Copies only the access level and literal flag; overrides add the subclass data.
    /// </summary>
    public virtual    void CopyTo(TAny t)
    {
        t.access  = this.access;
        t.literal = this.literal;
    }

    /// <summary>
    /// New values start out literal.
    /// </summary>
    private bool literal = true;
    public bool      Literal
    { get { return literal; }
      set { literal = value; }
    }

    public AccessType       Access
    { get { return access; }
      set { access = value; }
    }


    /// <summary>
    /// This depends on the enum order: any level at or below ReadOnly counts as readable.
    /// </summary>
    public bool IsReadable()       { return access <= AccessType.ReadOnly; }
    public bool IsWriteable()      { return access == AccessType.Unlimited; }

    public virtual string CVSString() { return "--nostringval--"; }
}
