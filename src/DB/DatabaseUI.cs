/*
 * Fills the search combo boxes and turns a field list, a search word and an operator code into a
 * SQL WHERE fragment. It also offers a duplicate check that can ask the user before letting a
 * repeated value through. FillFindOP's item texts begin with the operator code, and GetFilterSQL
 * cuts the code out before the colon, so a selected item's text can be passed straight in as the
 * operator. Rejected input gives "1 <> 1", which matches no rows, so callers still get a usable
 * WHERE clause.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace SyveZo.DB
{
	public static class DatabaseUI
	{
		public static void FillFindOP( ComboBox cmb1 , int defidx = 0 )
		{
			cmb1.Items.Add("*s*: 검색어를 포함");
			cmb1.Items.Add("s* : 검색어로 시작");
			cmb1.Items.Add("*s : 검색어로 끝남");
			cmb1.Items.Add("=  : 검색어와 일치");

			// An index past the items leaves the selection as it was instead of throwing.
			if (defidx < cmb1.Items.Count)
			{
				cmb1.SelectedIndex = defidx;
			}
		}
		
		public static void BindFindKeyCombo( ComboBox cmb1, List<string> findKeys , int defidx)
		{
			cmb1.DisplayMember = "Value" ;
			cmb1.ValueMember = "Key" ;
			cmb1.DataSource = findKeys;

			if (defidx < cmb1.Items.Count)
			{
				cmb1.SelectedIndex = defidx;
			}
		}
		
		public static string GetFilterSQL(string _fieldNames, string _findWord, string _opcode = "*s*", bool _isNumeric = false, bool _isShowErrorMessage = true )
		{
			string sqlFilter;
			string opsql;
			string[] fsplit;
			int opsplit = 0;

			
			//메시지별 검색방법|검색어 따로 표시
			opsplit = _opcode.IndexOf(":");
			// Trims a combo item text down to its code: "s* : ..." has its colon at index 3,
			// giving "s* " and, after Trim, "s*". A colon at index 0 is not taken as a separator.
			if (opsplit > 0)
			{
				_opcode = _opcode.Substring(0, opsplit).Trim();
			}
			

			//1.공란입력
			if (_findWord.Equals("''"))
			{
				if (_opcode != "=" && _opcode != "≠")
				{
					if (_isShowErrorMessage)
					{
						MessageBox.Show("검색방식이 = 또는≠일 경우만 공란검색이 가능합니다.");
					}	
					return "1 <> 1";
				}
				else
				{
					_findWord = "";
				}
			}

			//2.숫자 "숫자" 타입을 사용할 경우 숫자 확인
			if (_isNumeric)
			{
				//2.1 쉼표를 없앰
				if ((_opcode != "IN"))
				{
					_findWord = _findWord.Replace(",", ""); //숫자에서 만약 ,가 쓰일경우 DB에 저장되어있는값과 다르기때문에 찾질 못함
				}
				

				//2.2 IN 또는 ~ 가 아닐 경우
				if (_opcode != "~" && _opcode != "IN")
				{
					// An empty numeric search becomes 0. Text that double.TryParse rejects ends
					// the search with a message instead of reaching the SQL.
					if (_findWord == "")
					{
						_findWord = "0";
					}
					else if( double.TryParse(_findWord, out _) == false)
					{
						if (_isShowErrorMessage)
						{
							MessageBox.Show($"선택된 검색조건은 숫자만 입력가능합니다.\n입력값: {_findWord}");
						}
						return "1 <> 1";
					}
				}
			}

			//3.스트링별 SQL 스트링 만듬
			opsql = GetOPSQL(_opcode, _findWord, _isNumeric);

			if (opsql.Equals(""))
			{
				return "1 <> 1";
			}

			//4. 치환하여 WHERE를 만듬
			if (_fieldNames.IndexOf(",")==0)
			{
				// A blank text equality search also matches NULL, since an empty string and NULL
				// are distinct in SQL.
				if ((_isNumeric == false) && (_findWord.Equals("")) && (_opcode.Equals("=")))
				{
					sqlFilter = "(" + _fieldNames + " = '' OR " + _fieldNames + " IS NULL)";
				}
				else
				{
					sqlFilter = _fieldNames + opsql;
				}
			}
			else
			{
				// Each comma-separated field gets the same condition, joined with OR inside
				// parentheses: fields "name,code", word "ab" and operator "*s*" give "(name LIKE
				// '%ab%' OR code LIKE '%ab%')".
				fsplit = _fieldNames.Split(',');

				sqlFilter = "(" + fsplit[0] + opsql;

				if ((_isNumeric == false) && (_findWord.Equals("")) && (_opcode.Equals("=")))
				{
					sqlFilter += " OR " + fsplit[0] + " IS NULL";
				}

				for (opsplit = 1; opsplit < fsplit.Length; opsplit++)
				{
					sqlFilter += " OR " + fsplit[opsplit] + opsql;
					if ((_isNumeric == false) && (_findWord.Equals("")) && (_opcode.Equals("=")))
					{
						sqlFilter += " OR " + fsplit[opsplit] + " IS NULL";
					}
				}

				sqlFilter += ")";
			}
			return sqlFilter;

		}

		
		//검색방식별 sql을 만듬
		private static string GetOPSQL( string opcode , string sData , bool isNumb = false)
		{
			string opsql = "";
			string s , n;

			// Quotes are doubled for the SQL literal. In LIKE patterns each backslash becomes
			// four, while the = case builds its own literal with backslashes doubled, so a\b
			// appears as a\\\\b in a pattern and a\\b in an equality.
			s = sData.Replace("'", "''");
			s = s.Replace("\\", "\\\\\\\\");

			if (isNumb)
			{
				n = "";
			}
			else
			{
				n = "'";
			}

            
            switch (opcode)
            {
                case "*s*":
                    opsql = " LIKE '%" + s + "%'";
                    break;
                case "*s":
                    opsql = " LIKE '%" + s + "'";
                    break;
                case "s*":
                    opsql = " LIKE '" + s + "%'";
                    break;
                case "=":
                    opsql = " = " + n + sData.Replace("'", "''").Replace("\\", "\\\\") + n;
                    break;
                default:
                    {
                        MessageBox.Show("fixme");
                    }
                    break;
			}
			return opsql;
		}

        public static bool CheckUniq(Database db, string tablename, string fieldname, string data, 
                                        string codeName, string codeValue, string sTitle, bool bShowYesNoMsg, 
                                        string addWhere = null)
        {
            // Leaves out the record whose codeName equals codeValue, so an edited record is not
            // counted as its own duplicate. codeValue is inserted as written, so a text key must
            // arrive already quoted.
            string sWhere = codeName + " <> " + codeValue;
            if (!string.IsNullOrEmpty(addWhere))
            {
                sWhere += " and " + addWhere;
            }
                        
			if( db.IsUniq(tablename, fieldname, data, sWhere) )
            {
				return true;
            }

			// When asking, No is the default button and only Yes lets the duplicate through;
			// without asking, the user is just told and false is returned.
			if (bShowYesNoMsg)
            {
				if( MessageBox.Show(
					"『" + data + "』는 이미 등록된 " + sTitle + "입니다." + Environment.NewLine + "" +
					Environment.NewLine + "" +
					"그래도, 등록하시겠습니까?" , 
					"동일 " + sTitle +" 발견" , MessageBoxButtons.YesNo , 
					MessageBoxIcon.Question , MessageBoxDefaultButton.Button2 ) == DialogResult.Yes )
				{
					return true;
				}
			}
            else
            {
				MessageBox.Show(
					"『" + data + "』는 이미 등록된 " + sTitle + "입니다.", 
					"동일 " + sTitle +" 발견");
			}

            return false;
        }


    }
    
}
