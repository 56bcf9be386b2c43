/*
 * Defines two key types, one for provider system variables and one for user variables, each
 * identifying a variable by its parent object type and name. Equality, hashing and ordering all
 * ignore letter case in the name by comparing upper-cased copies, so the controller's dictionaries
 * treat "@version" and "@VERSION" as the same key. Both types follow identical rules.
 */
using System;
using System.Runtime.InteropServices;


namespace CaoProvLORDWirelessMSCL
{
    /// <summary>
    /// システム変数を扱うクラス
    /// </summary>
    [ComVisible(false)]
    public class SystemVariableInfo : IComparable<SystemVariableInfo>
    {

        /// <summary>
        /// 変数の名前
        /// </summary>
        private string _name;



        /// <summary>
        /// 変数の親オブジェクト
        /// </summary>
        private ParentObjectType _parentObject;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="parent">変数の親オブジェクト</param>
        /// <param name="name">変数の名前</param>
        public SystemVariableInfo(ParentObjectType parent, string name)
        {
            // The name is kept as given; case is ignored only at comparison time, so Name returns
            // the original spelling.
            this._parentObject = parent;
            this._name = name;
        }

        /// <summary>
        /// 変数の親オブジェクトを取得するプロパティ
        /// </summary>
        public ParentObjectType ParentObject
        {
            get { return this._parentObject; }
        }

        /// <summary>
        /// 変数の名前を取得するプロパティ
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// 変数の比較を行うメソッド
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any object that is null or not a SystemVariableInfo compares unequal; otherwise
            // parent and upper-cased name must both match.
            SystemVariableInfo other = obj as SystemVariableInfo;
            if (other == null)
            {
                return false;
            }

            return (ParentObject == other.ParentObject
                && Name.ToUpper() == other.Name.ToUpper());
        }

        /// <summary>
        /// ハッシュ値を求めるメソッド
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            // Hashes parent and upper-cased name joined by a tab, matching Equals: (Controller,
            // "@Version") and (Controller, "@VERSION") both hash the text Controller, tab,
            // @VERSION, so keys that are equal share a hash.
            return string.Format("{0}\t{1}", this.ParentObject, this.Name.ToUpper()).GetHashCode();
        }

        /// <summary>
        /// 大小比較を行うメソッド
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(SystemVariableInfo other)
        {
            // Orders by parent enum value first and only then by upper-cased name with the
            // culture-sensitive string comparison, so entries with the same parent sort together.
            int retval = this.ParentObject.CompareTo(other.ParentObject);

            if (retval == 0)
            {
                retval = this.Name.ToUpper().CompareTo(other.Name.ToUpper());
            }

            return retval;
        }
    }


    /// <summary>
    /// ユーザ変数
    /// </summary>
    [ComVisible(false)]
    public class UserVariableInfo : IComparable<UserVariableInfo>
    {
        /// <summary>
        /// 変数の名前
        /// </summary>
        private string _name;

        /// <summary>
        /// 変数の親オブジェクト
        /// </summary>
        private ParentObjectType _parentObject;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="parent">変数の親オブジェクト</param>
        /// <param name="name">変数の名前</param>
        public UserVariableInfo(ParentObjectType parent, string name)
        {
            // Same key rules as SystemVariableInfo: the original name is kept and case is ignored
            // only when comparing.
            this._parentObject = parent;
            this._name = name;
        }

        /// <summary>
        /// 変数の親オブジェクトを取得するプロパティ
        /// </summary>
        public ParentObjectType ParentObject
        {
            get { return this._parentObject; }
        }

        /// <summary>
        /// 変数の名前を取得するプロパティ
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// 変数の比較を行うメソッド
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Objects that are null or not a UserVariableInfo are unequal, so a SystemVariableInfo
            // with the same parent and name never equals this one.
            UserVariableInfo other = obj as UserVariableInfo;

            if (other == null)
            {
                return false;
            }

            return (ParentObject == other.ParentObject
                && Name.ToUpper() == other.Name.ToUpper());
        }

        /// <summary>
        /// ハッシュ値を求めるメソッド
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            // Built from the same upper-cased name as Equals, so names differing only in case land
            // on one dictionary key.
            return string.Format("{0}\t{1}", this.ParentObject, this.Name.ToUpper()).GetHashCode();
        }

        /// <summary>
        /// 大小比較を行うメソッド
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(UserVariableInfo other)
        {
            // Parent first, then upper-cased name, as in SystemVariableInfo.CompareTo.
            int retval = this.ParentObject.CompareTo(other.ParentObject);

            if (retval == 0)
            {
                retval = this.Name.ToUpper().CompareTo(other.Name.ToUpper());
            }

            return retval;
        }
    }
}
