namespace ae
{
   using System;
   using ad;
   ///-------------------------------------------------------------------------------------------------
   /// <summary>   Class for user.  </summary>
   ///-------------------------------------------------------------------------------------------------
   public class User
   {
      ///-------------------------------------------------------------------------------------------------
      /// <summary>   User's access level 0 is the most restrictive.  </summary>
      ///-------------------------------------------------------------------------------------------------
      private int accessLevel;

      ///-------------------------------------------------------------------------------------------------
      /// <summary>    User name.   </summary>
      ///-------------------------------------------------------------------------------------------------
      private string userName;

      ///-------------------------------------------------------------------------------------------------
      /// <summary>   True if users password never expires. </summary>
      ///-------------------------------------------------------------------------------------------------
      private bool passwordNeverExpires;

      ///-------------------------------------------------------------------------------------------------
      /// <summary>   User's password expiration date.  </summary>
      ///-------------------------------------------------------------------------------------------------
      private System.DateTime passwordExpirationDate;

      ///-------------------------------------------------------------------------------------------------
      /// <summary>    User's account expiration date.   </summary>
      ///-------------------------------------------------------------------------------------------------
      private System.DateTime accountExpirationDate;

      ///-------------------------------------------------------------------------------------------------
      /// <summary>   True if the user account is locked.  </summary>
      ///-------------------------------------------------------------------------------------------------
      private bool isLocked;

      ///-------------------------------------------------------------------------------------------------
      /// <summary>   True if account is still active.  </summary>
      ///-------------------------------------------------------------------------------------------------
      private bool isActive;

      ///-------------------------------------------------------------------------------------------------
      /// <summary>   The constructor for user.   </summary>
      ///
      /// <param name="accessLevel">The access level.</param>
      /// <param name="userName">The user name.</param>
      /// <param name="passwordNeverExpires">True if the password never expires.</param>
      /// <param name="passwordExpirationDate">The password expiration date.</param>
      /// <param name="accountExpirationDate">The account expiration date.</param>
      /// <param name="isLocked">True if the account is locked.</param>
      /// <param name="isActive">True if the account is active.</param>
      ///-------------------------------------------------------------------------------------------------
      public User(int accessLevel, string userName, bool passwordNeverExpires, System.DateTime passwordExpirationDate, System.DateTime accountExpirationDate, bool isLocked, bool isActive)
      {
         // No value is checked or clamped. Any int level, a null or empty name, and any DateTime
         // are stored as given. A null name makes ToString start from null, and concatenation
         // treats that as an empty string.
         SetAccessLevel(accessLevel);
         SetUserName(userName);
         SetPasswordNeverExpires(passwordNeverExpires);
         SetPasswordExpirationDate(passwordExpirationDate);
         SetAccountExpirationDate(accountExpirationDate);
         SetIsLocked(isLocked);
         SetIsActive(isActive);
      }

      /// <summary>
      /// Plain accessors with no side effects. The setters may be called at any time after
      /// construction, and ToString always reads the current values.
      /// </summary>
      public int GetAccessLevel()
      {
         return accessLevel;
      }  
      public void SetAccessLevel(int a)
      {
         accessLevel = a;
      }  

      public string GetUserName()
      {
         return userName;
      }  
      public void SetUserName(string a)
      {
         userName = a;
      }  

      public bool GetPasswordNeverExpires()
      {
         return passwordNeverExpires;
      }  
      public void SetPasswordNeverExpires(bool a)
      {
         passwordNeverExpires = a;
      }  

      public System.DateTime GetPasswordExpirationDate()
      {
         return passwordExpirationDate;
      }  
      public void SetPasswordExpirationDate(System.DateTime a)
      {
         passwordExpirationDate = a;
      }  

      public System.DateTime GetAccountExpirationDate()
      {
         return accountExpirationDate;
      }  
      public void SetAccountExpirationDate(System.DateTime a)
      {
         accountExpirationDate = a;
      }  

      public bool GetIsLocked()
      {
         return isLocked;
      }  
      public void SetIsLocked(bool a)
      {
         isLocked = a;
      }  

      public bool GetIsActive()
      {
         return isActive;
      }  
      public void SetIsActive(bool a)
      {
         isActive = a;
      }  

      /// <summary>
      /// Text is built in a fixed order: name, then the expiry part, then the lock part, then the
      /// access level part. Nothing is separated except by what the ajm pieces hold, so reordering
      /// the appends changes the output layout.
      /// </summary>
      public override string ToString() 
      {
         string a = GetUserName(); 

         if(GetPasswordNeverExpires())
         {
            // The password expiration date is only shown when GetPasswordNeverExpires() is true.
            // When it is false, no date and no account expiry part appear at all.
            // ToShortDateString follows the current culture, so the same date prints differently
            // on machines with other regional settings.
            a = a + ajm.gdr() + GetPasswordExpirationDate().ToShortDateString() + ajm.dmo();
            // This compares against local time at the moment of the call, so the same User can
            // describe itself differently from one call to the next. A DateTime equal to Now does
            // not count as later. DateTime.MinValue never passes this test.
            if(GetAccountExpirationDate() > System.DateTime.Now)
            {
               a += ajm.ppc();
            }
         }
                          
         // The lock part is appended whether or not the account is active. isActive is never read
         // here, so an inactive account gets the same text as an active one.
         if(GetIsLocked())
         {
            a += ajm.ppd();
         }

         // Only levels 0 and 1 add a suffix. Any other level, including negative values, adds
         // nothing, so the text alone cannot tell those levels apart.
         if(GetAccessLevel() == 0)
         {
            a += ajm.ppe();
         }
         else if(GetAccessLevel() == 1)
         {
            a += ajm.ppf();
         }

         return(a);
      }

      /// <summary>
      /// The key as the bug report lists it (its description).
      /// </summary>
      public string cul()
      {
         return ToString();
      }
   }
}
