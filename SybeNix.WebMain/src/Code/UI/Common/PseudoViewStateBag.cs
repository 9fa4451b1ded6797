/*
 * Stores values for a control in Session and keeps only a key marker in the control's view state,
 * so the value stays on the server. A set writes the composed key into view state under the
 * caller's key and the value, wrapped, into Session under the composed key. A get returns the
 * Session value only when the view state still holds that same composed key. The composed key is a
 * per-control GUID kept in view state plus the caller's key. The view state must therefore survive
 * between requests.
 */
using System;
using System.Web.UI;

namespace SybeNix.WebMain.Code.UI.Common
{
  //http://stackoverflow.com/questions/1032473/asp-net-viewstate-in-skin-file
  public class PseudoViewStateBag
  {
    #region Fields

    private readonly Control _owner;

    #endregion


    #region Construction & Destruction

    public PseudoViewStateBag( Control owner )
    {
      _owner = owner;
    }

    #endregion


    #region Public Members

    /// <summary>
    /// Returns null when the view state marker is missing or differs from the current composed key,
    /// or when Session has no wrapper under it.
    /// </summary>
    public Object this[ string key ]
    {
      get
      {
        String realKey = makeRealKey( key );
        // Looks up the caller's key, whose stored value is the composed key written by the setter.
        var vsValue = getViewState( key );
        if ( vsValue != null && vsValue as string == realKey )
        {
          var wrappedValue = this._owner.Page.Session[ realKey ] as ValueWrapper;
          if ( wrappedValue != null )
          {
            return wrappedValue.Value;
          }
          else
            return null;
        }
        else
          return null;
      }
      set
      {
        String realKey = makeRealKey( key );
        // The marker must be written before the Session entry; the getter needs both.
        setViewState( key, realKey );
        this._owner.Page.Session[ realKey ] = new ValueWrapper() { Value = value };
      }
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Per-control GUID kept in view state under "&lt;ClientID&gt;.Unique" and created on first use
    /// in "N" format, so later reads reuse it.
    /// </summary>
    private string indirectKey
    {
      get
      {
        String viewStateKey = string.Format("{0}.Unique", this._owner.ClientID);
        String uniqueID = this.getViewState(viewStateKey) as string;
        if (string.IsNullOrEmpty(uniqueID))
        {
          uniqueID = System.Guid.NewGuid().ToString("N");
          this.setViewState(viewStateKey, uniqueID);
        }

        return uniqueID;
      }
    }
    /// <summary>
    /// ViewState is protected on Control, so it is read by reflection with non-public instance
    /// binding.
    /// </summary>
    private StateBag getViewState()
    {
      return (StateBag) this._owner.GetType().InvokeMember("ViewState",
       System.Reflection.BindingFlags.GetProperty |
       System.Reflection.BindingFlags.NonPublic |
       System.Reflection.BindingFlags.Instance,
       null, this._owner, null);
    }
    private void setViewState(string key, string value)
    {
      this.getViewState()[key] = value;
    }
    private object getViewState(string key)
    {
      return this.getViewState()[key];
    }
    /// <summary>
    /// Example: with the control's GUID g and key "Sort", the composed key is "g.Sort".
    /// </summary>
    private String makeRealKey( String key )
    {
      return String.Format("{0}.{1}", this.indirectKey, key);
    }
    /// <summary>
    /// Serializable so Session state that serializes its entries can store the wrapper.
    /// </summary>
    [Serializable]
    private class ValueWrapper
    {
      #region Fields

      private Object _value;

      #endregion

      #region Construction & Destruction

      public ValueWrapper()
      {
        DateCreated = DateTime.Now;
      }

      #endregion

      #region Private Properties

      private DateTime DateCreated
      {
        get;
        set;
      }

      private DateTime DateAccessed
      {
        get;
        set;
      }

      #endregion

      #region Public Properties

      /// <summary>
      /// Both reading and writing Value update DateAccessed.
      /// </summary>
      public Object Value
      {
        get
        {
          DateAccessed = DateTime.Now;
          return _value;
        }
        set
        {
          _value = value;
          DateAccessed = DateTime.Now;
        }
      }

      #endregion
    }
    #endregion

  }
}
