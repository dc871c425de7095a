#!/usr/bin/env python3
"""Device stand-in (serial devices): plays a serial device on the device end of a stand-in line.

The line is a socat pty pair; the program opens /dev/ttyUSB<n>, this opens the other end:
    socat pty,raw,echo=0,link=/dev/ttyUSB<n> pty,raw,echo=0,link=<file>

Modes:
  send   [FILE|-] [--every SEC] [--raw] [--eol TEXT]
         Barcode scanner, scale that sends by itself. Each line of FILE (default standard input)
         is sent with its end replaced by --eol (default \\r\\n); with --raw the bytes go as they
         are. With --every the lines (or the whole input with --raw) are sent SEC seconds apart,
         starting again from the top until the program is stopped; without it they are sent once.
  record FILE|-
         Label printer. Everything that arrives is appended to FILE (- is standard output).
  answer MAPFILE
         Line-command device. MAPFILE holds lines "REQUEST<TAB>ANSWER"; each request line that
         arrives (CR/LF stripped, empty lines skipped) is answered with its ANSWER. Backslash
         escapes (\\r \\n \\t \\\\ \\xNN) work in ANSWER, in REQUEST and in --eol. Requests not
         in the map get no answer and are shown on standard error.
"""
import argparse
import codecs
import os
import sys
import termios
import time
import tty


def unescape(text):
    return codecs.escape_decode(text.encode("latin-1"))[0]


def open_line(path):
    fd = os.open(path, os.O_RDWR | os.O_NOCTTY)
    tty.setraw(fd, termios.TCSANOW)
    return fd


def write_all(fd, data):
    while data:
        data = data[os.write(fd, data):]


def send(fd, args):
    src = sys.stdin.buffer if args.file == "-" else open(args.file, "rb")
    eol = unescape(args.eol)
    if args.every is None:
        if args.raw:
            for chunk in iter(lambda: src.read1(4096), b""):
                write_all(fd, chunk)
        else:
            for line in src:
                write_all(fd, line.rstrip(b"\r\n") + eol)
        termios.tcdrain(fd)
        return
    items = [src.read()] if args.raw else [line.rstrip(b"\r\n") + eol for line in src]
    while True:
        for item in items:
            write_all(fd, item)
            time.sleep(args.every)


def record(fd, args):
    out = sys.stdout.buffer if args.file == "-" else open(args.file, "ab")
    while True:
        data = os.read(fd, 4096)
        if not data:
            time.sleep(0.05)
            continue
        out.write(data)
        out.flush()


def answer(fd, args):
    table = {}
    with open(args.file, "rb") as f:
        for line in f:
            line = line.rstrip(b"\r\n")
            if b"\t" in line:
                request, reply = line.split(b"\t", 1)
                table[unescape(request.decode("latin-1"))] = unescape(reply.decode("latin-1"))
    pending = b""
    while True:
        data = os.read(fd, 4096)
        if not data:
            time.sleep(0.05)
            continue
        pending += data.replace(b"\r", b"\n")
        *lines, pending = pending.split(b"\n")
        for request in filter(None, lines):
            if request in table:
                write_all(fd, table[request])
            else:
                sys.stderr.write("no answer for %r\n" % request)


def main():
    parser = argparse.ArgumentParser(description="Serial device stand-in on the device end of a socat line.")
    parser.add_argument("line", help="device end of the socat pair")
    modes = parser.add_subparsers(dest="mode", required=True)
    p = modes.add_parser("send")
    p.add_argument("file", nargs="?", default="-")
    p.add_argument("--every", type=float)
    p.add_argument("--raw", action="store_true")
    p.add_argument("--eol", default="\\r\\n")
    p.set_defaults(run=send)
    p = modes.add_parser("record")
    p.add_argument("file")
    p.set_defaults(run=record)
    p = modes.add_parser("answer")
    p.add_argument("file")
    p.set_defaults(run=answer)
    args = parser.parse_args()
    fd = open_line(args.line)
    try:
        args.run(fd, args)
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
