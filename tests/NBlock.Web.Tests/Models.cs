/*
 * A sample model and two enums that the site's views and helpers render. Description and Display
 * attributes supply the texts shown for enum values and the Name property; Sports has no
 * Description.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace NBlock.Web.Tests
{
    public enum Gender
    {
        [Description("男")]
        Male,
        [Description("女")]
        Female
    }

    public enum Hobby
    {
        [Description("阅读")]
        Reading,
        [Description("音乐")]
        Music,
        Sports
    }

    public class Person
    {
        public int Id { get; set; }
        [Display(Name = "姓名")]
        public string Name { get; set; }
        public Gender Gender { get; set; }
        public Gender? OptionalGender { get; set; }
        public DateTime Birthday { get; set; }
        public decimal Salary { get; set; }
        public string Hobbies { get; set; }
        public string Password { get; set; }

        public static Person Sample(int id)
        {
            // OptionalGender and Password are left unset, and Hobbies holds enum names separated
            // by commas.
            return new Person { Id = id, Name = "Tom" + id, Gender = Gender.Female, Birthday = new DateTime(1990, 5, 17), Salary = 1200.50m, Hobbies = "Reading,Sports" };
        }
    }
}
