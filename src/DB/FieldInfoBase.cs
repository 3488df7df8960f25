using System;
using System.Globalization;

namespace SyveZo.DB
{
    /// <summary>
    /// 한개의 필드 정보 [읽기전용 전용처리. 아래 싱글 또는 멀티 클래스에서 배열로 가지게 된다]
    /// </summary>
    public class FieldInfoBase
    {
        readonly private string _name = "";
        private readonly bool _isNumeric = false;

        public FieldInfoBase(string fieldName, bool isNumeric)
        {
            _name = fieldName; _isNumeric = isNumeric;
        }

        public string Name { get { return _name; } }
        
        /// <summary>
        /// SQL문 구성시 문자열은 작은 따옴표(')를 숫자는 생략하기 위한 정보 제공값
        /// </summary>
        public bool IsNumeric { get { return _isNumeric; } }

        /// <summary>
        /// 지정 필드명 과 지정 값을 같음(isEqual=true) 또는 같지 않음(isEqual=false) 으로 비교하는 SQL문 구성을 리턴해주는 함수.
        /// </summary>
        /// <param name="data">
        /// 조건에 해당하는 값. 작은 따옴표는 자동으로 처리해줌. ex) "test", "test0", "test'multi'1", ...</param>
        /// <param name="isEqual">
        /// true 는 "=" 형태, false 는 "<>" 형태.</param>
        public string GetSqlEqual(string data, bool isEqual)
        {
            string sql;
            string strIsEqual = (isEqual == true) ? "=" : "<>";
            if (_isNumeric)
            {
                decimal number;
                string value;
                if (decimal.TryParse(data, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    value = number.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    value = "'" + (data == null ? data : data.Replace("'", "''")) + "'";
                }
                sql = string.Format("{0} {1} {2}", _name, strIsEqual, value);
            }
            else
            {
                sql = string.Format("{0} {1} '{2}'", _name, strIsEqual, data == null ? data : data.Replace("'", "''"));
            }

            return sql;
        }
    }

}
