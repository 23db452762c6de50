/*
 * Drives a paged contact list. The constructor loads page 1 from LocalDataAccess and builds the
 * commands a view binds to; the paging, search, delete, import and export handlers each call
 * LocalDataAccess and replace ContactList with the rows it returns. Paging state lives in static
 * fields (currentPageNo, totalPageNo, changePagemodel, contactSearchModel), so every instance
 * shares one pager and one search model. Each paging handler picks its query by
 * contactSearchModel.SearchText: empty text pages the full list, while other text pages search
 * results and refreshes totalPageNo and totalNo through out parameters. Dialog handlers open views
 * in the DialogHost named "RootDialog", and Excel import and export go through ClosedXML
 * workbooks.
 */
using ClosedXML.Excel;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using Quartz;
using Quartz.Impl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using BrineRex.Common;
using BrineRex.DataAccess;
using BrineRex.Model;
using BrineRex.View;

namespace BrineRex.ViewModel
{
    public class ContactsViewModel : NotifyBase
    {
        /// <summary>
        /// Page count of the current listing. The constructor and the search queries fill it
        /// through out parameters, and Next, Last and Goto use it as their upper bound. It is
        /// static, so all instances share it.
        /// </summary>
        public static int totalPageNo = 1;
        /// <summary>
        /// Holds the search text that every paging handler checks to choose between the full list
        /// and a search query. It is assigned in the constructor.
        /// </summary>
        public static ContactSearchModel contactSearchModel { get; set; }
        /// <summary>
        /// Pager text bound to the view. PageSize is formatted as "current/total", for example
        /// "3/7"; GotoPage holds the typed page number and TotalNo the row count.
        /// </summary>
        public static ChangePageModel changePagemodel { get; set; }
        /// <summary>
        /// One-based page currently shown in ContactList. First and Search reset it to 1.
        /// </summary>
        public static int currentPageNo = 1;

        //command
        public CommandBase OpenAddContactsWindowCommand
        {
            get; set;
        }

        public CommandBase DeleteContactsCommand
        {
            get; set;
        }

        public CommandBase OpenSendSMSWindowCommand
        {
            get; set;
        }

        public CommandBase OpenEditContactsWindowCommand
        {
            get; set;
        }
        public CommandBase OpenImportContactsWindowCommand
        {
            get; set;
        }
        public CommandBase OpenExportContactsWindowCommand
        {
            get; set;
        }

        public CommandBase FirstPageCommand
        {
            get; set;
        }
        public CommandBase PreviousPageCommand
        {
            get; set;
        }
        public CommandBase NextPageCommand
        {
            get; set;
        }
        public CommandBase LastPageCommand
        {
            get; set;
        }

        public CommandBase GotoPageCommand
        {
            get; set;
        }
        public CommandBase SearchTextCommand
        {
            get; set;
        }

        //model
        private ObservableCollection<ContactModel> _ContactList;
        /// <summary>
        /// Only a different collection instance raises the change notification. Each
        /// LocalDataAccess call below returns a new collection, which is what makes the view
        /// refresh.
        /// </summary>
        public ObservableCollection<ContactModel> ContactList
        {
            get { return _ContactList; }
            set
            {
                if (_ContactList != value)
                {
                    _ContactList = value;
                    DoNotify("ContactList");
                }
            }
        }

        /// <summary>
        /// Three-state header checkbox over the current page only. The getter collects the distinct
        /// IsSelected values: a single value means every row agrees, and that value is returned.
        /// Mixed rows give two values and an empty list gives none, and both cases return null.
        /// </summary>
        public bool? IsAllDevicesSelected
        {
            get
            {
                var selected = ContactList.Select(item => item.IsSelected).Distinct().ToList();
                return selected.Count == 1 ? selected.Single() : default(bool?);
            }
            set
            {
                // Null is ignored, so no row changes. True or false is written to every row on the
                // current page by SelectAll.
                if (value != null)
                {
                    SelectAll((bool)value, ContactList);
                    DoNotify("IsAllDevicesSelected");
                }

            }
        }

        /// <summary>
        /// Total number of contacts in the current view. It is filled by the initial load and by
        /// search.
        /// </summary>
        public int totalNo = 0;

        /// <summary>
        /// Wires every command to its handler with a CanExecute that always returns true. It then
        /// loads page 1 and builds the shared pager and search models.
        /// </summary>
        public ContactsViewModel()
        {
            OpenAddContactsWindowCommand = new CommandBase();
            OpenAddContactsWindowCommand.DoExecute = DoOpenAddContactWindow;
            OpenAddContactsWindowCommand.DoCanExecute = o =>
            {
                return true;
            };

            DeleteContactsCommand = new CommandBase();
            DeleteContactsCommand.DoExecute = DoDeleteContact;
            DeleteContactsCommand.DoCanExecute = o =>
            {
                return true;
            };

            OpenSendSMSWindowCommand = new CommandBase();
            OpenSendSMSWindowCommand.DoExecute = DoOpenSendSMSWindow;
            OpenSendSMSWindowCommand.DoCanExecute = o =>
            {
                return true;
            };


            OpenEditContactsWindowCommand = new CommandBase();
            OpenEditContactsWindowCommand.DoExecute = DoOpenEditContactWindow;
            OpenEditContactsWindowCommand.DoCanExecute = o =>
            {
                return true;
            };

            FirstPageCommand = new CommandBase();
            FirstPageCommand.DoExecute = DoOpenFirstPage;
            FirstPageCommand.DoCanExecute = o =>
            {
                return true;
            };
            PreviousPageCommand = new CommandBase();
            PreviousPageCommand.DoExecute = DoOpenPreviousPage;
            PreviousPageCommand.DoCanExecute = o =>
            {
                return true;
            };

            NextPageCommand = new CommandBase();
            NextPageCommand.DoExecute = DoOpenNextPage;
            NextPageCommand.DoCanExecute = o =>
            {
                return true;
            };

            LastPageCommand = new CommandBase();
            LastPageCommand.DoExecute = DoOpenLastPage;
            LastPageCommand.DoCanExecute = o =>
            {
                return true;
            };

            GotoPageCommand = new CommandBase();
            GotoPageCommand.DoExecute = DoOpenGotoPage;
            GotoPageCommand.DoCanExecute = o =>
            {
                return true;
            };

            SearchTextCommand = new CommandBase();
            SearchTextCommand.DoExecute = DoSearchContact;
            SearchTextCommand.DoCanExecute = o =>
            {
                return true;
            };
            OpenImportContactsWindowCommand = new CommandBase();
            OpenImportContactsWindowCommand.DoExecute = DoImportExcel;
            OpenImportContactsWindowCommand.DoCanExecute = o =>
            {
                return true;
            };
            OpenExportContactsWindowCommand = new CommandBase();
            OpenExportContactsWindowCommand.DoExecute = DoExportExcel;
            OpenExportContactsWindowCommand.DoCanExecute = o =>
            {
                return true;
            };

            ContactList = new ObservableCollection<ContactModel>();
            // Loads page currentPageNo. It also fills totalPageNo and totalNo, which the pager
            // text below needs. currentPageNo is static, so a second instance sets it back to 1
            // first.
            currentPageNo = 1;
            ContactList = LocalDataAccess.GetInstance().SyncContactInfoToView(currentPageNo, out totalPageNo, out totalNo);
            // The pager starts at page 1 of totalPageNo. If the load reports totalPageNo 5 and
            // totalNo 45, PageSize reads "1/5" and TotalNo "45".
            changePagemodel = new ChangePageModel()
            {
                PageSize = "1/" + totalPageNo.ToString(),
                GotoPage = "1",
                TotalNo = totalNo.ToString()
            };
            // A fresh model. As long as its SearchText is null or empty, every paging handler uses
            // the unfiltered queries.
            contactSearchModel = new ContactSearchModel();


        }

        /// <summary>
        /// The command parameter must be the clicked Button; its Tag text is passed to
        /// SendSMSInContactView and the dialog is awaited. A null parameter does nothing, and any
        /// other non-Button value throws at the cast.
        /// </summary>
        public async void DoOpenSendSMSWindow(Object o)
        {
            Button btn = (Button)o;
            if (btn != null)
            {
                string nameAndPhonenumber = btn.Tag.ToString();
                SendSMSInContactView view = new SendSMSInContactView(nameAndPhonenumber);
                var result = await DialogHost.Show(view, "RootDialog");
            }


        }

        /// <summary>
        /// Writes every contact in the store, not just the current page, as tab-separated text: one
        /// header line, then one line per contact with fields in the header's order. The suggested
        /// file name is "contacts" followed by the current time as yyyyMMddHHmmss.
        /// </summary>
        public void DoExportTabSeparated(object o)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Only Support Export All Contacts";
            saveFileDialog.Filter = "Excel Document (*.xlsx)|*.xlsx";
            string date = "contacts" + DateTime.Now.ToString("yyyyMMddHHmmss");
            saveFileDialog.FileName = date;
            bool? result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                string path = Path.GetFullPath(saveFileDialog.FileName);
                Stream stream;
                stream = saveFileDialog.OpenFile();
                // Encoding.GetEncoding(0) selects the platform's default encoding for the written
                // text.
                StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.GetEncoding(0));
                string header = "";
                ObservableCollection<ContactModel> contacts = new ObservableCollection<ContactModel>();
                try
                {
                    // Loads the whole store, so the count in the final message equals the number
                    // of contact lines written.
                    contacts = LocalDataAccess.GetInstance().GetAllContactInfo();
                    header = "Name\tPhoneNumber\tCompany\tPosition\tCode\tEmail\tAddress\tRemark";
                    sw.WriteLine(header);

                    int successCount = 0;
                    foreach (ContactModel item in contacts)
                    {      //逐行添加
                        string tempRow = "";
                        tempRow = item.Name + "\t" + item.Phonenumber + "\t"
                            + item.Company + "\t" + item.Position + "\t" + item.Code + "\t" + item.Email
                            + "\t" + item.Address + "\t" + item.Remark;

                        sw.WriteLine(tempRow);
                        successCount++;
                    }

                    sw.Close();
                    stream.Close();
                    string msg = "Export " + successCount.ToString() + " rows successfully!";
                    new MessageBoxWindow(msg).Show();
                }
                catch (Exception ex)
                {
                    // Any failure shows the full exception text, including the stack trace, in a
                    // message window.
                    new MessageBoxWindow(ex.ToString()).Show();
                }

            }
        }



        /// <summary>
        /// Uses the same dialog as the tab export, but builds an .xlsx workbook with ClosedXML.
        /// Header cells go in row 1, then one contact per row, with eight columns in the order
        /// Name, PhoneNumber, Company, Position, Code, Email, Address, Remark. DoImportExcel
        /// expects this same layout when reading.
        /// </summary>
        public void DoExportExcel(object o)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Only Support Export All Contacts";
            saveFileDialog.Filter = "Excel Document (*.xlsx)|*.xlsx";
            string date = "contacts" + DateTime.Now.ToString("yyyyMMddHHmmss");
            saveFileDialog.FileName = date;
            bool? result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                string path = Path.GetFullPath(saveFileDialog.FileName);
                ObservableCollection<ContactModel> contacts = new ObservableCollection<ContactModel>();
                try
                {
                    contacts = LocalDataAccess.GetInstance().GetAllContactInfo();
                    int successCount = 0;
                    using (XLWorkbook wbook = new XLWorkbook())
                    {
                        //创建表
                        var wsheet = wbook.Worksheets.Add("sheet1");
                        //定制表头
                        wsheet.Cell(1, 1).Value = "Name";
                        wsheet.Cell(1, 2).Value = "PhoneNumber";
                        wsheet.Cell(1, 3).Value = "Company";
                        wsheet.Cell(1, 4).Value = "Position";
                        wsheet.Cell(1, 5).Value = "Code";
                        wsheet.Cell(1, 6).Value = "Email";
                        wsheet.Cell(1, 7).Value = "Address";
                        wsheet.Cell(1, 8).Value = "Remark";


                        // Data rows start below the header. With 3 contacts they fill rows 2 to 4,
                        // and the message reports "Export 3 rows successfully!".
                        int row = 2;
                        foreach (ContactModel item in contacts)
                        {      //逐行添加
                            wsheet.Cell(row, 1).Value = item.Name;
                            wsheet.Cell(row, 2).Value = item.Phonenumber;
                            wsheet.Cell(row, 3).Value = item.Company;
                            wsheet.Cell(row, 4).Value = item.Position;
                            wsheet.Cell(row, 5).Value = item.Code;
                            wsheet.Cell(row, 6).Value = item.Email;
                            wsheet.Cell(row, 7).Value = item.Address;
                            wsheet.Cell(row, 8).Value = item.Remark;
                            row++;
                            successCount++;
                        }
                        //保存
                        wbook.SaveAs(path);
                    }
                    // Reached only after SaveAs returns; a failed save goes to the catch instead.
                    string msg = "Export " + successCount.ToString() + " rows successfully!";
                    new MessageBoxWindow(msg).Show();

                }
                catch (Exception ex)
                {
                    new MessageBoxWindow(ex.ToString()).Show();
                }
            }
        }




        /// <summary>
        /// Reads the first worksheet of a chosen .xlsx file, expecting the export layout: a header
        /// row, then eight columns per contact. Rows missing a name or phone number are dropped,
        /// and the rest are passed in one batch to SaveManyContactInfo, whose return value is
        /// reported as the imported count. ContactList is not reloaded here.
        /// </summary>
        public void DoImportExcel(object o)
        {

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".xlsx";
            openFileDialog.Filter = "Excel Document (*.xlsx)|*.xlsx"; //过滤文件类型
            openFileDialog.Multiselect = false;  //不允许多选文件
            // ShowDialog runs outside the try. The try covers opening and reading the workbook, so
            // a file ClosedXML cannot open ends in a message window showing ex.Message.
            Nullable<bool> result = openFileDialog.ShowDialog();
            try
            {
                if (result == true)
                {
                    string fileName = openFileDialog.FileName;   //选择的文件名     
                    using XLWorkbook wb = new XLWorkbook(fileName); //找到Excel
                    var ws = wb.Worksheet(1);  //找到第一个Sheet
                    // The sheet must report exactly 8 columns through Columns(). Any other count
                    // is rejected before a single row is read.
                    if (ws.Columns().Count() != 8)
                    {
                        new MessageBoxWindow("Incorrect excel format!").Show();
                        return;
                    }

                    var successCount = 0;
                    ObservableCollection<ContactModel> oldContactList = new ObservableCollection<ContactModel>();

                    // The first row is treated as the header and skipped, whatever it contains.
                    bool isRowFirst = true;
                    foreach (IXLRow row in ws.Rows())
                    {

                        // A model is created for every row, including the header, but only
                        // non-header rows fill it and may keep it.
                        ContactModel model = new ContactModel();
                        if (isRowFirst)
                        {
                            isRowFirst = false;
                        }
                        else
                        {
                            // Cells 1 to 8 map to Name, Phonenumber, Company, Position, Code,
                            // Email, Address and Remark. An empty cell sets its field to an empty
                            // string, which the name and phone check below relies on.
                            for (int i = 1; i <= 8; i++)
                            {

                                if (!String.IsNullOrEmpty(row.Cell(i).GetValue<string>()))
                                {

                                    switch (i)
                                    {
                                        case 1:
                                            model.Name = row.Cell(i).GetValue<string>();
                                            break;
                                        case 2:
                                            model.Phonenumber = row.Cell(i).GetValue<string>();
                                            break;
                                        case 3:
                                            model.Company = row.Cell(i).GetValue<string>();
                                            break;
                                        case 4:
                                            model.Position = row.Cell(i).GetValue<string>();
                                            break;
                                        case 5:
                                            model.Code = row.Cell(i).GetValue<string>();
                                            break;
                                        case 6:
                                            model.Email = row.Cell(i).GetValue<string>();
                                            break;
                                        case 7:
                                            model.Address = row.Cell(i).GetValue<string>();
                                            break;
                                        case 8:
                                            model.Remark = row.Cell(i).GetValue<string>();
                                            break;
                                        default:
                                            break;

                                    }
                                }
                                else
                                {
                                    string nullString = "";
                                    switch (i)
                                    {
                                        case 1:
                                            model.Name = nullString;
                                            break;
                                        case 2:
                                            model.Phonenumber = nullString;
                                            break;
                                        case 3:
                                            model.Company = nullString;
                                            break;
                                        case 4:
                                            model.Position = nullString;
                                            break;
                                        case 5:
                                            model.Code = nullString;
                                            break;
                                        case 6:
                                            model.Email = nullString;
                                            break;
                                        case 7:
                                            model.Address = nullString;
                                            break;
                                        case 8:
                                            model.Remark = nullString;
                                            break;
                                        default:
                                            break;
                                    }
                                }

                            }
                            // A row without a name or without a phone number is skipped and not
                            // counted. For example, a row with a name but an empty second cell is
                            // dropped.
                            if (model.Name == "" || model.Phonenumber == "")
                            {
                                continue;
                            }
                            oldContactList.Add(model);
                        }

                    }
                    // The reported count is whatever SaveManyContactInfo returns. A result of zero
                    // or less shows "Import Failed".
                    successCount = LocalDataAccess.GetInstance().SaveManyContactInfo(oldContactList);
                    if (successCount > 0)
                    {
                        string msg = "Import " + successCount.ToString() + " rows successfully!";
                        new MessageBoxWindow(msg).Show();
                    }
                    else
                    {
                        new MessageBoxWindow("Import Failed").Show();
                    }
                 }

            }
            catch (Exception ex)
            {
                new MessageBoxWindow(ex.Message).Show();
            }


        }


        /// <summary>
        /// Writes 1000 contacts through SaveContactInfo, one call per i from 0 to 999, with all
        /// eight fields set to i as text; for example, the 43rd contact has "42" in every field. It
        /// does not go through the 1000-contact check in DoOpenAddContactWindow.
        /// </summary>
        public static void ContactGenerator()
        {
            for (int i = 0; i < 1000; i++)
            {
                LocalDataAccess.GetInstance().SaveContactInfo(i.ToString(), i.ToString(), i.ToString(),
                   i.ToString(), i.ToString(), i.ToString(), i.ToString(),i.ToString());
            }
        }


        /// <summary>
        /// Returns to page 1. Without search text only the page rows are reloaded, and the stored
        /// totalPageNo is reused for the label. With search text the search runs again and
        /// refreshes totalPageNo and totalNo. The pager's TotalNo text is not updated here.
        /// </summary>
        public void DoOpenFirstPage(Object o)
        {
            if (String.IsNullOrEmpty(contactSearchModel.SearchText))
            {
                ContactList = LocalDataAccess
               .GetInstance().SyncContactInfoPageToView(1);

                currentPageNo = 1;
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }
            else
            {
               ContactList = LocalDataAccess
            .GetInstance().SearchContactInfoToView(1,contactSearchModel.SearchText,out totalPageNo,out totalNo);
                currentPageNo = 1;
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }
            
        }

        /// <summary>
        /// Does nothing on page 1. Otherwise it loads currentPageNo - 1 first and decrements
        /// afterwards, so the label shows the page just loaded; for example, from page 3 of 7 it
        /// loads page 2 and shows "2/7".
        /// </summary>
        public void DoOpenPreviousPage(Object o)
        {
            if (String.IsNullOrEmpty(contactSearchModel.SearchText))
            {
                if (currentPageNo > 1)
                {
                    
                    ContactList = LocalDataAccess
                   .GetInstance().SyncContactInfoPageToView(currentPageNo - 1);
                    currentPageNo--;

                    changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
                }
            }
            else
            {
                if (currentPageNo > 1)
                {
                    ContactList = LocalDataAccess
                   .GetInstance().SearchContactInfoToView(currentPageNo - 1,contactSearchModel.SearchText, out totalPageNo, out totalNo);
                    currentPageNo--;

                    changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
                }
            }
               
            
        }

        /// <summary>
        /// Does nothing once currentPageNo reaches totalPageNo. In search mode the bound is the
        /// totalPageNo from the previous query, and the new query then refreshes it, so the label
        /// may show a different total after the move.
        /// </summary>
        public void DoOpenNextPage(Object o)
        {
            if (String.IsNullOrEmpty(contactSearchModel.SearchText))
            {
                if (currentPageNo < totalPageNo)
                {
                    
                    ContactList = LocalDataAccess
                   .GetInstance().SyncContactInfoPageToView(currentPageNo + 1);
                    currentPageNo++;
                    changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
                }
            }
            else 
            {
                if (currentPageNo < totalPageNo)
                {
                    ContactList = LocalDataAccess
                   .GetInstance().SearchContactInfoToView(currentPageNo + 1, contactSearchModel.SearchText, out totalPageNo, out totalNo);
                    currentPageNo++;
                    changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
                }
            }

            
        }
        /// <summary>
        /// Jumps to totalPageNo. In unfiltered mode the count kept from the last load or search is
        /// used as is, since SyncContactInfoPageToView returns no new total.
        /// </summary>
        public void DoOpenLastPage(Object o)
        {
            if (String.IsNullOrEmpty(contactSearchModel.SearchText))
            {
                currentPageNo = totalPageNo;
                
                ContactList = LocalDataAccess
               .GetInstance().SyncContactInfoPageToView(totalPageNo);
                changePagemodel.PageSize = totalPageNo.ToString() + "/" + totalPageNo.ToString();

            }
            else
            {
                currentPageNo = totalPageNo;
                // The page requested is the previous totalPageNo. The out parameters may then
                // change totalPageNo, so the label shows the page loaded over the new total.
                ContactList = LocalDataAccess
            .GetInstance().SearchContactInfoToView(totalPageNo,contactSearchModel.SearchText, out totalPageNo, out totalNo);
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }
            
        }

        /// <summary>
        /// Uses the GotoPage text from the pager model. Text that is not a whole number parses to 0
        /// and, like any value outside 1 to totalPageNo, is ignored; with 5 pages, "3" loads page
        /// 3, while "9" or "abc" does nothing.
        /// </summary>
        public void DoOpenGotoPage(Object o)
        {
            if (!String.IsNullOrEmpty(changePagemodel.GotoPage))
            {
                int.TryParse(changePagemodel.GotoPage, out int pageNo);
                 if (pageNo > 0 && pageNo <= totalPageNo)
                {
                    // In unfiltered mode the label is written before the page loads. In search
                    // mode it is written after, because the search may change totalPageNo.
                    if (String.IsNullOrEmpty(contactSearchModel.SearchText))
                    {
                        currentPageNo = pageNo;
                        changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
                        ContactList = LocalDataAccess
                       .GetInstance().SyncContactInfoPageToView(pageNo);

                    }
                    else
                    {
                        currentPageNo = pageNo;
                        ContactList = LocalDataAccess
                    .GetInstance().SearchContactInfoToView(pageNo, contactSearchModel.SearchText, out totalPageNo, out totalNo);
                        changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
                    }

                }


            }

        }
        /// <summary>
        /// Sets IsSelected on every item passed in. IsAllDevicesSelected passes only the rows of
        /// the current page.
        /// </summary>
        static void SelectAll(bool select, IEnumerable<ContactModel> contacts)
        {

            foreach (ContactModel item in contacts)
            {
                item.IsSelected = select;
            }
        }

        public async void DoOpenAddContactWindow(Object o)
        {
            // Caps the store at 1000 contacts, counted over the whole store, not the current view.
            if (LocalDataAccess.GetInstance().GetAllContactInfo().Count >= 1000)
            {
                String msg = "Maximimum is 1000!";
                new MessageBoxWindow(msg).Show();
                return;
            }




            // The dialog is awaited, but ContactList is not reloaded here after it closes.
            AddContactsView view = new AddContactsView();
            var result = await DialogHost.Show(view, "RootDialog");
        }







        /// <summary>
        /// Deletes rows of the current page in one of two ways: every row when the header checkbox
        /// reads true, otherwise only rows with IsSelected. In both cases each contact's grouping
        /// links are removed first through DeleteGroupingInfoForContact, then all the contacts are
        /// deleted in one call with an id list in parentheses. ContactList itself is not reloaded
        /// here.
        /// </summary>
        public void DoDeleteContact(Object o)
        {
            // True requires at least one row, because an empty page makes the getter return null.
            // So this branch always has an id to close the list with.
            if (IsAllDevicesSelected == true)
            {
                // Deleting a whole page counts as one page fewer, and the current page moves back
                // if it now lies past the last one. On page 4 of 4 both values become 3, while
                // page 1 is never moved below 1.
                totalPageNo--;
                if (currentPageNo > 1 && currentPageNo > totalPageNo)
                {
                    currentPageNo--;
                }
                string idList = "(";
                // Walks the page backwards, and index 0, reached last, closes the list. With ids
                // 5, 6 and 7 at indexes 0 to 2 it builds "(7,6,5)".
                for (int i = ContactList.Count - 1; i >= 0; i--)
                {
                    if (i != 0)
                    {
                        idList += ContactList[i].Id.ToString();
                        LocalDataAccess.GetInstance().DeleteGroupingInfoForContact(ContactList[i].Id); //删除分组内与此联系人关联的联系人分组信息
                        idList += ",";
                    }
                    else
                    {
                        idList += ContactList[i].Id.ToString();
                        LocalDataAccess.GetInstance().DeleteGroupingInfoForContact(ContactList[i].Id); //删除分组内与此联系人关联的联系人分组信息
                        idList += ")";
                    }

                }
                LocalDataAccess.GetInstance().DeleteSomeSelectedContactInfo(idList);


            }
            else
            {
                string idList = "(";
                // Collects selected ids from the end, each followed by a comma. With rows 5 and 7
                // selected it builds "(7,5,", and the trailing comma is then replaced by ")".
                for (int i = ContactList.Count - 1; i >= 0; i--)
                {
                    if (ContactList[i].IsSelected)
                    {
                        idList += ContactList[i].Id.ToString();
                        LocalDataAccess.GetInstance().DeleteGroupingInfoForContact(ContactList[i].Id); //删除分组内与此联系人关联的联系人分组信息
                        idList += ",";

                    }
                }
                // With no selected rows, the string stays "(" and nothing is deleted.
                string ids = idList;
                if (idList[idList.Length - 1] == ',')
                {
                    ids = idList.Substring(0, idList.Length - 1) + ")";
                }
                if (ids == "(") return;
                LocalDataAccess.GetInstance().DeleteSomeSelectedContactInfo(ids);
            }
        }

        /// <summary>
        /// Deletes every contact in the store through one data-access call, with no selection check
        /// and no reload of ContactList.
        /// </summary>
        public void DoDeleteAllContact(Object o)
        {
            LocalDataAccess.GetInstance().DeleteAllContactInfo();
        }


        /// <summary>
        /// The Tag of the clicked Button holds the contact id, which is converted with
        /// Convert.ToInt32 and passed to EditContactsView. A null parameter does nothing.
        /// </summary>
        public async void DoOpenEditContactWindow(Object o)
        {
            Button btn = (Button)o;
            if (btn != null)
            {
                int contactID = Convert.ToInt32(btn.Tag);
                EditContactsView view = new EditContactsView(contactID);
                var result = await DialogHost.Show(view, "RootDialog");
            }


        }

        /// <summary>
        /// Starts a new query at page 1. Non-empty text runs the search and fills totalPageNo and
        /// totalNo from it; empty text reloads the full list the same way the constructor does.
        /// Both branches update TotalNo in the pager, which the paging handlers leave untouched.
        /// </summary>
        public void DoSearchContact(Object o)
        {
            if (!String.IsNullOrEmpty(contactSearchModel.SearchText))
            {
                ContactList = LocalDataAccess
              .GetInstance().SearchContactInfoToView(1, contactSearchModel.SearchText, out totalPageNo, out totalNo);
                currentPageNo = 1;
                changePagemodel.TotalNo = totalNo.ToString();
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
            }
            else
            {
                ContactList = LocalDataAccess.GetInstance().SyncContactInfoToView(1,out totalPageNo, out totalNo);
                currentPageNo = 1;
                changePagemodel.PageSize = currentPageNo.ToString() + "/" + totalPageNo.ToString();
                changePagemodel.TotalNo = totalNo.ToString(); ;
            }
        }
    }
}
